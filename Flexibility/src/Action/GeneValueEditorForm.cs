/*
 * Dialog that lets the user edit one decimal value with a NumericUpDown held within given bounds,
 * and exposes the chosen value through ResultValue after it closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.action {
  public class GeneValueEditorForm : Form {
    private readonly NumericUpDown _valueSpinner;

    /// <summary>
    /// Stays at zero unless the form closes with OK.
    /// </summary>
    public decimal ResultValue { get; private set; }

    public GeneValueEditorForm( decimal currentValue,decimal minimum,decimal maximum,int decimals,int index) {
      Text=$"Gene {index} Value";
      FormBorderStyle=FormBorderStyle.FixedDialog;
      // With Manual, the form opens at its Location property instead of a position chosen by
      // Windows.
      StartPosition=FormStartPosition.Manual;
      MinimizeBox=false;
      MaximizeBox=false;
      ClientSize=new Size(245,125);

      var promptLabel=new Label {
        Left=16,
        Top=15,
        Width=205,
        Text=$"Value {index}"
      };

      // Decimals outside 0 to 12 are clamped, so 15 becomes 12 and -2 becomes 0. Value is clamped
      // and set after Minimum and Maximum because NumericUpDown throws on a Value outside its
      // range; 7.5 with range 0 to 5 shows 5.
      _valueSpinner=new NumericUpDown {
        Left=16,
        Top=37,
        Width=210,
        DecimalPlaces=Math.Max(0,Math.Min(12,decimals)),
        Minimum=minimum,
        Maximum=maximum,
        Value=Clamp(currentValue,minimum,maximum)
      };

      var okButton=new Button {
        Left=47,
        Top=75,
        Width=70,
        Text="OK",
        DialogResult=DialogResult.OK
      };

      var cancelButton=new Button {
        Left=128,
        Top=75,
        Width=70,
        Text="Cancel",
        DialogResult=DialogResult.Cancel
      };

      Controls.AddRange(new Control[] {promptLabel,_valueSpinner,okButton,cancelButton});
      // Enter and Escape trigger OK and Cancel, and since each button carries a DialogResult,
      // clicking it closes the form with that result.
      AcceptButton=okButton;
      CancelButton=cancelButton;
      FormClosing+=OnFormClosing;
    }

    /// <summary>
    /// Only OK copies the spinner value, so Cancel or the close box leave ResultValue unchanged.
    /// </summary>
    private void OnFormClosing(object sender,FormClosingEventArgs e) {
      if(DialogResult==DialogResult.OK) {
        ResultValue=_valueSpinner.Value;
      }
    }

    private static decimal Clamp(decimal value,decimal minimum,decimal maximum) {
      if(value<minimum) {
        return minimum;
      }

      if(value>maximum) {
        return maximum;
      }

      return value;
    }
  }
}
