namespace CysaTor
{
    /// <summary>
    /// A JSDoc tag name and its text.
    /// </summary>
    public class JsDocTagInfo
    {
        public JsDocTagInfo(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }
    }
}
