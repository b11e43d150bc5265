/*
 * A MEF export attribute, allowed once per class or method, that passes a contract name, a
 * contract type or both straight to ExportAttribute. MetadataAttribute makes its public properties
 * part of the export's metadata.
 */
using System;
using System.ComponentModel.Composition;

namespace CyroRex.Portos.POS.Common.Composition
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class ExportViewModelAttribute : ExportAttribute
    {
        public ExportViewModelAttribute(string name)
            : base(name)
        {
        }

        public ExportViewModelAttribute(Type type)
            : base(type)
        {
        }

        public ExportViewModelAttribute(string name, Type type)
            : base(name, type)
        {
        }
    }
}
