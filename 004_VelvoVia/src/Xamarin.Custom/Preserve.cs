/*
 * Declares an internal marker attribute with two public flag fields and no behaviour of its own;
 * any meaning comes from whatever reads it.
 */
namespace RefitInternalGenerated {
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : Attribute {
        // ReSharper disable once InconsistentNaming
        public bool AllMembers;
        // ReSharper disable once InconsistentNaming
        public bool Conditional;
    }
}
