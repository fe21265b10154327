using System;
using System.Runtime.InteropServices;

namespace Jam.Diagnostics
{
    /// <summary>
    /// A log of the Windows event log that COM clients write to.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("3C5E1B7A-8F2D-4E61-9A0B-5D7C2E4F6A13")]
    public interface ILogWindowsEventLog
    {
    }

    /// <summary>
    /// How much an entry matters; written as the entry's category.
    /// </summary>
    [ComVisible(true), Guid("7E2A4C91-0B3D-4F58-8C6E-1A9D3B5F7E24")]
    public enum LogLevel
    {
        Normal = 0,
        Debug = 1
    }

    /// <summary>
    /// Marks whether a property is offered to the log views' search.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SearchableAttribute : Attribute
    {
        public SearchableAttribute(bool pSearchable)
        {
            Searchable = pSearchable;
        }

        public bool Searchable { get; private set; }
    }

    /// <summary>
    /// Marks whether a property is offered to the log views' filters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FilterableAttribute : Attribute
    {
        public FilterableAttribute(bool pFilterable)
        {
            Filterable = pFilterable;
        }

        public bool Filterable { get; private set; }
    }
}
