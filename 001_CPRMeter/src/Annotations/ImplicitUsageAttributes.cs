using System;

namespace CPRMeter.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// 7 is Access | Assign | InstantiatedWithFixedConstructorSignature (1 | 2 | 4).
        /// </summary>
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithInheritors = 4,
        /// <summary>
        /// 3 combines Itself (1) and Members (2).
        /// </summary>
        WithMembers = 3
    }
}
