using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Flexibility.action
{
  /// <summary>
  /// Reshapes Persian/Arabic text for outlines drawn letter by letter: each letter takes its
  /// isolated, final, initial or medial presentation form from its neighbours, lam-alef becomes
  /// one ligature, and the string is reversed into visual (left-to-right) order.
  /// </summary>
  public static class PersianMap
  {
    /// <summary>
    /// Letter → (isolated presentation form, joins the next letter too). The final form follows the
    /// isolated one, then the initial and medial forms for letters that join both ways.
    /// </summary>
    private static readonly Dictionary<char, (int Isolated, bool Dual)> Forms = new Dictionary<char, (int, bool)>
    {
      ['\u0621'] = (0xFE80, false), ['\u0622'] = (0xFE81, false), ['\u0623'] = (0xFE83, false), ['\u0624'] = (0xFE85, false),
      ['\u0625'] = (0xFE87, false), ['\u0626'] = (0xFE89, true), ['\u0627'] = (0xFE8D, false), ['\u0628'] = (0xFE8F, true),
      ['\u0629'] = (0xFE93, false), ['\u062A'] = (0xFE95, true), ['\u062B'] = (0xFE99, true), ['\u062C'] = (0xFE9D, true),
      ['\u062D'] = (0xFEA1, true), ['\u062E'] = (0xFEA5, true), ['\u062F'] = (0xFEA9, false), ['\u0630'] = (0xFEAB, false),
      ['\u0631'] = (0xFEAD, false), ['\u0632'] = (0xFEAF, false), ['\u0633'] = (0xFEB1, true), ['\u0634'] = (0xFEB5, true),
      ['\u0635'] = (0xFEB9, true), ['\u0636'] = (0xFEBD, true), ['\u0637'] = (0xFEC1, true), ['\u0638'] = (0xFEC5, true),
      ['\u0639'] = (0xFEC9, true), ['\u063A'] = (0xFECD, true), ['\u0641'] = (0xFED1, true), ['\u0642'] = (0xFED5, true),
      ['\u0643'] = (0xFED9, true), ['\u0644'] = (0xFEDD, true), ['\u0645'] = (0xFEE1, true), ['\u0646'] = (0xFEE5, true),
      ['\u0647'] = (0xFEE9, true), ['\u0648'] = (0xFEED, false), ['\u0649'] = (0xFEEF, false), ['\u064A'] = (0xFEF1, true),
      ['\u067E'] = (0xFB56, true), ['\u0686'] = (0xFB7A, true), ['\u0698'] = (0xFB8A, false), ['\u06A9'] = (0xFB8E, true),
      ['\u06AF'] = (0xFB92, true), ['\u06CC'] = (0xFBFC, true),
    };

    /// <summary>Lam followed by one of these alefs becomes the isolated ligature; the final one follows it.</summary>
    private static readonly Dictionary<char, int> LamAlef = new Dictionary<char, int>
    {
      ['\u0622'] = 0xFEF5, ['\u0623'] = 0xFEF7, ['\u0625'] = 0xFEF9, ['\u0627'] = 0xFEFB,
    };

    public static string FixPersian(string text)
    {
      if (string.IsNullOrEmpty(text) || !text.Any(Forms.ContainsKey)) return text;
      var shaped = new StringBuilder();
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (!Forms.TryGetValue(c, out var form)) { shaped.Append(c); continue; }
        // A letter joins the one before when that one joins forward (ء joins neither way).
        bool joinsBefore = i > 0 && Forms.TryGetValue(text[i - 1], out var before) && before.Dual;
        if (c == '\u0644' && i + 1 < text.Length && LamAlef.TryGetValue(text[i + 1], out int ligature))
        {
          shaped.Append((char)(ligature + (joinsBefore ? 1 : 0)));
          i++;
          continue;
        }
        bool joinsAfter = form.Dual && i + 1 < text.Length && Forms.ContainsKey(text[i + 1]) && text[i + 1] != '\u0621';
        if (c == '\u0621') joinsBefore = false;
        int offset = joinsBefore && joinsAfter ? 3 : joinsAfter ? 2 : joinsBefore ? 1 : 0;
        shaped.Append((char)(form.Isolated + offset));
      }
      return new string(shaped.ToString().Reverse().ToArray());
    }
  }
}
