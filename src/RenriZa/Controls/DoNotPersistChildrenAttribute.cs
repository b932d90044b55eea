/*
 * Marker attribute allowed on classes only; it carries no data.
 */
using System;

namespace RenriZa.Controls
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotPersistChildrenAttribute
        : Attribute
    {           
    }
}
