/*
 * Gives output formats fixed integer codes, with gaps between them (1, 2, 5, 6, 13). It also
 * declares the delegate types for callbacks that take an int, and one for a callback with no
 * parameters.
 */
namespace QuadeRio
{
    /// <summary>
    /// Output types passed to ReadFolderStructure by the folder workers.
    /// </summary>
    public static class ScriptComponent
    {
        public static class OutputFormats
        {
            public const int cstOutputPST = 1;
            public const int cstOutputEML = 2;
            public const int cstOutputPDF = 5;
            public const int cstOutputDOC = 6;
            public const int cstOutputLotus = 13;
        }
    }

    public delegate void UpdateProgressDelegate(int iPos);
    /// <summary>
    /// setStatusText re-invokes itself through this type, so changing the signature breaks that
    /// call.
    /// </summary>
    public delegate void ReportAmountOfFilesDelegate(int iPos);
    public delegate void ControlEnabledConvertUploadDelegate();
}
