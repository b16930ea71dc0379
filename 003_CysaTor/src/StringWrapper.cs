namespace CysaTor
{
    /// <summary>
    /// Base of the string-valued kinds and names that the language service returns. ToString gives
    /// the text itself.
    /// </summary>
    public abstract class StringWrapper
    {
        protected StringWrapper(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }
}
