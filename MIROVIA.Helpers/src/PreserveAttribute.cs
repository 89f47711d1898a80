using System;

namespace MIROVIA.Helpers;

public sealed class PreserveAttribute : Attribute
{
    /// <summary>
    /// When applied to a class, directs the compiler to preserve all of its members.
    /// </summary>
    public bool AllMembers;

    public bool Conditional;
    /// <param name="e">Preserves the members even if they are not used.</param>
    /// <param name="i">Conditional directs the linker to preserve members only if the application explicitly uses reflection to reference the specified members and these members were stripped by the tree shaker.</param>
    public PreserveAttribute(bool e, bool i)
    {
        // The first argument sets AllMembers, the second sets Conditional.
        AllMembers = e;
        Conditional = i;
    }

    /// <summary>
    /// Leaves both flags false; public fields can still be set by name, as in Preserve(AllMembers =
    /// true).
    /// </summary>
    public PreserveAttribute()
    {
    }
}
