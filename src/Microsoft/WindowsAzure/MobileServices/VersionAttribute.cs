/*
 * An attribute with no data; its parameterless constructor does nothing.
 */
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal class VersionAttribute : Attribute
    {
        public VersionAttribute()
        {
        }
    }
}
