namespace Flexibility
{
    /// <summary>
    /// Text shared by the component descriptions.
    /// </summary>
    public static class MainForm
    {
        /// <summary>
        /// Goes between "Flexibility" and the component's own words, as in "Flexibility\n\f Sweep2".
        /// </summary>
        public static string ReadMe => "\n\f";
    }
}
