/*
 * Three enums: assertion condition kinds, the kinds of access to a collection, and language names.
 * Only CollectionAccessType is marked Flags.
 */
using System;
namespace CPRMeter.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// 6 is 2|4: the ModifyExistingContent bit plus bit 4, which has no member of its own.
        /// </summary>
        UpdatedContent = 6
    }

    public enum InjectedLanguage
    {
        CSS = 0,
        HTML = 1,
        JAVASCRIPT = 2,
        JSON = 3,
        XML = 4
    }
}
