namespace Obmero.Soa.Restclient.WadlToCode
{
    /// <summary>
    /// Selects which kind of client code file the generator writes.
    /// </summary>
    public enum GeneratedFileType
    {
        ResourceClass,
        ServiceContract,
        ServiceClient
    } // End public enum GeneratedFileType
} // End namespace Obmero.Soa.Restclient.WadlToCode
