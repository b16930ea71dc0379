/*
 * Pairs a classification label, such as one from ClassificationTypeNames, with the TextSpan it
 * covers; ClassifiedTypeName only gives StringWrapper a distinct type.
 */
using System;

namespace CysaTor
{
    public class ClassifiedSpan
    {
        public ClassifiedSpan(ClassifiedTypeName classificationType, TextSpan span)
        {
            ClassificationType = classificationType;
            Span = span;
        }

        public ClassifiedTypeName ClassificationType { get; }

        public TextSpan Span { get; }
    }
    
    public class ClassifiedTypeName : StringWrapper
    {
        public ClassifiedTypeName(string value) : base(value) { }
    }
}
