/*
 * An ArgumentException that also keeps the syntax node where parsing failed.
 */
using Microsoft.CodeAnalysis;

using System;

namespace ILNumerics.Accelerator.Segmenter
{
    public class ParseException : ArgumentException
    {
        public ParseException(SyntaxNode node, string message) : base(message) { syntax = node; }
        private SyntaxNode syntax;
    }
}
