// A stand-in for GemBox.Spreadsheet's SpreadsheetInfo and option enums, written for this project
// (GemBox.Spreadsheet is not served by any registry). SetLicense takes the key and grants nothing:
// there is no licensed or limited mode here. The load options are accepted and change nothing.
namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        public static void SetLicense(string serialKey)
        {
        }
    }

    public enum CsvType
    {
        CommaDelimited,
        TabDelimited
    }

    public enum XlsOptions
    {
        None
    }

    public enum XlsxOptions
    {
        None,
        PreserveKeepOpen
    }

    public enum OdsOptions
    {
        None
    }

    public enum MultipleBorders
    {
        Outside
    }

    public enum LineStyle
    {
        Thin
    }
}
