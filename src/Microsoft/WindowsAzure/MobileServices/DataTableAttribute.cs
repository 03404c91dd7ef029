/*
 * An attribute that keeps its constructor string in a private field only.
 */
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal class DataTableAttribute : Attribute
    {
        private string v;

        public DataTableAttribute(string v)
        {
            this.v = v;
        }
    }
}
