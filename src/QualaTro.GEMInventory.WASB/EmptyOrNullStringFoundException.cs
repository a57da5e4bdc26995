namespace QualaTro.GEMInventory.WASB
{
    /// <summary>
    /// Declares an exception type that adds nothing to the base Exception.
    /// </summary>
    public class EmptyOrNullStringFoundException : Exception
    {
    }
}
