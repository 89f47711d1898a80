namespace MIROVIA.Droid
{
    /// <summary>The app's resource constants (made from Resources/ by aapt) under the name the screens use.</summary>
    public class Resource : com.lorvavex.mirovia.Resource
    {
    }
}
