namespace CysaTor
{
    /// <summary>
    /// A JSDoc tag name and its text. Both properties are private, so nothing outside this class
    /// can read them.
    /// </summary>
    public class JsDocTagInfo
    {
        public JsDocTagInfo(string name, string text)
        {
            Name = name;
            Text = text;
        }

        string Name { get; }

        string Text { get; }
    }
}
