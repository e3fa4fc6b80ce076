// Stand-in for SqlServerTypes.Utilities, the loader file that the Microsoft.SqlServer.Types package of old added to a
// project (the version served here has none): it loaded the native spatial libraries for the report viewer, and the
// stand-in report viewer (stubs/Microsoft.ReportViewer.WinForms) needs none, so there is nothing to load.
namespace SqlServerTypes
{
    public static class Utilities
    {
        public static void LoadNativeAssemblies(string rootApplicationPath)
        {
        }
    }
}
