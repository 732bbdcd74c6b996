namespace SettingModule.Model
{
    /// <summary>
    /// A remote call control terminal of the account: its server, the label shown and its
    /// directory number.
    /// </summary>
    public class ControlTerminal
    {
        public ControlTerminal(string server, string label, string dn)
        {
            Server = server ?? string.Empty;
            Label = label;
            Dn = dn;
        }

        public string Server { get; }
        public string Label { get; }
        public string Dn { get; }

        public override string ToString()
        {
            return Label;
        }
    }
}
