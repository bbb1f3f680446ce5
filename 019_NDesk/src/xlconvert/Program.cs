/*
 * Converts a spreadsheet between CSV, TSV, XLS, XLSX and ODS using GemBox.Spreadsheet. It can also
 * keep a single worksheet and cut it down to an ordered set of language columns, which are
 * identified by a header row of "lang:CODE" or "pos" cells. Run parses the options with
 * NDesk.Options, loads the input by its extension, passes each non-empty sheet to UpdateWorksheet
 * when a language list is given, and saves by the output extension. UpdateWorksheet reads or
 * builds the header with GetLanguages, checks required languages, reorders or deletes columns,
 * styles the result and trims empty rows. Every failure ends up as a message from OutputError and
 * a process exit code.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NDesk.Options;
using GemBox.Spreadsheet;
using DocConvert;

namespace xlconvert
{
    /// <summary>
    /// Command-line entry class; all work happens in Run, which ends the process itself through
    /// Environment.Exit rather than returning a result to Main.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            new Program().Run(args);
        }

        /// <summary>
        /// Prints usage text and exits with code 1 straight away. Because it is called from inside
        /// option parsing, any later arguments are never processed once help is requested.
        /// </summary>
        private void ShowHelp()
        {
            Console.WriteLine("Usage: xlconvert [OPTIONS] INFILE OUTFILE");
            Console.WriteLine("  Valid formats for the files are: CSV TSV XLS XLSX ODS");
            Console.WriteLine();
            Console.WriteLine(" --worksheet NAME");
            Console.WriteLine("     The output file will contain only the single specified worksheet");
            Console.WriteLine("     The worksheet may be specified by either name or 0-based index.");
            Console.WriteLine("     If not specified then all worksheets will be included in the output.");
            Console.WriteLine();
            Console.WriteLine(" --languages LIST");
            Console.WriteLine("     Rearrange the output file to have only the language columns");
            Console.WriteLine("     requested. The source file should use a header row with the ");
            Console.WriteLine("     languages listed as \"lang:CODE\" for each language. Data that");
            Console.WriteLine("     does not match the language code header will be ignored. If");
            Console.WriteLine("     the header row doesn't exist then the source data is assumed to");
            Console.WriteLine("     be the correct order already and the header is added.");
            Console.WriteLine();
            Console.WriteLine("     The language list must be an ordered list of language codes ");
            Console.WriteLine("     separated by commas. For example: \"en,ja\" will create an output");
            Console.WriteLine("     file with only columns matching the lang:en and lang:ja data in");
            Console.WriteLine("     the source file.");
            Console.WriteLine();
            Console.WriteLine("     The non-language code \"pos\" may be used in which as the title");
            Console.WriteLine("     for the column should be the same (no prefix). The last item in ");
            Console.WriteLine("     the list can be marked as optional by surrounding it with square");
            Console.WriteLine("     brackets. This is most used with the \"pos\" code. For example,");
            Console.WriteLine("     for an EJ engine with optional POS info, \"en,ja,[pos]\".");
            Console.WriteLine();
            Console.WriteLine(" --noheader");
            Console.WriteLine("     Only used when the --languages option has been used. This removes");
            Console.WriteLine("     the language code header row from the output file.");
            Console.WriteLine();
            Console.WriteLine(" --nofindheader");
            Console.WriteLine("     Only used when the --languages option has been used. This finds");
            Console.WriteLine("     the language code header row from the input file.");
            Console.WriteLine();
            Console.WriteLine(" --noreorder");
            Console.WriteLine("     Only used when the --languages option has been used. This prevents");
            Console.WriteLine("     columns from being reordered from the original. Unnecessary columns");
            Console.WriteLine("     are deleted.");
            Console.WriteLine();
            Console.WriteLine(" --optional");
            Console.WriteLine("     Only used when the --languages option has been used. This makes");
            Console.WriteLine("     all languages optional.");
            Console.WriteLine();
            Console.WriteLine(" --errfile FILE");
            Console.WriteLine("     Output error messages to this file.");
            Console.WriteLine();
            Console.WriteLine(" --encoding ENCODING");
            Console.WriteLine("     File character encoding. Defaults to UTF-8. All character encodings");
            Console.WriteLine("     supported by the .NET runtime may be used.");

            Environment.Exit(1);
        }

        /// <summary>
        /// Process exit codes set by Run: 1 for usage problems (including a missing input file
        /// found by the upfront check), 2 for a FileNotFoundException raised later, 3 for anything
        /// else.
        /// </summary>
        enum ExitValue { SUCCESS=0, USAGE_ERROR=1, FILE_NOT_FOUND=2, GENERIC_ERROR=3 };

        /// <summary>
        /// Treats the PlatformID values 4 (Unix) and 6 (MacOSX), plus 128, as Unix-like. On those
        /// platforms Run leaves forward slashes in paths untouched.
        /// </summary>
        public static bool IsLinux()
        {
            int p = (int) Environment.OSVersion.Platform;
            return (p == 4) || (p == 6) || (p == 128);
        }

        /// <summary>
        /// Runs the whole conversion: parse, validate, load, filter, save. exitValue starts as
        /// GENERIC_ERROR, so only reaching the end of the try block reports success.
        /// </summary>
        private void Run(string[] args)   
        {
            ExitValue exitValue = ExitValue.GENERIC_ERROR;
            // Declared outside the try so the catch blocks can still send errors to the file named
            // by --errfile once parsing has set it.
            string errFile = null;

            SpreadsheetInfo.SetLicense("LICENSE-KEY-PLACEHOLDER");

            try
            {
                // Flag defaults. The header is searched for, columns are reordered, and languages
                // marked optional with brackets are the only optional ones.
                bool removeLangHeader = false;
                bool autoFindLangHeader = true;
                bool reorderColumns = true;
                bool allLangOptional = false;

                string languages = null;
                string inFile = null;
                string outFile = null;
                string worksheet = null;
                string fileEncoding = null;

                // NDesk passes a non-null value when a plain flag is given and null for its
                // negated "name-" form, hence the two polarities below. The languages value is
                // lowercased here so it matches the lowercased headers from GetLanguages.
                OptionSet opts = new OptionSet()
                {
                    { "h|?|help", v => ShowHelp() },
                    { "worksheet=", v => { worksheet = v.Trim(); } },
                    { "languages=", v => { languages = v.Trim().ToLowerInvariant(); } },
                    { "noheader", v => { removeLangHeader = v != null; } },
                    { "nofindheader", v => { autoFindLangHeader = v == null; } },
                    { "noreorder", v => { reorderColumns = v == null; } },
                    { "optional", v => { allLangOptional = v != null; } },
                    { "errfile=", v => { errFile = v.Trim(); } },
                    { "encoding=", v => { fileEncoding = v.Trim(); } },
                };

                // Parse returns the arguments no option consumed; these are taken as the
                // positional INFILE and OUTFILE.
                List<string> files = opts.Parse(args);

                // Catches an option given with an empty or whitespace-only value, since the value
                // was trimmed before this test.
                if (languages == "")
                {
                    throw new UsageException("Invalid arguments. Language list is not valid.");
                }

                if (files.Count < 2)
                {
                    throw new UsageException("Invalid arguments. An input and output file are required.");
                }
                if (files.Count > 2)
                {
                    throw new UsageException("Invalid arguments. Too many files supplied.");
                }


                // On non-Unix platforms forward slashes become backslashes, so "data/in.csv" is
                // opened as "data\in.csv".
                if (IsLinux())
                {
                    inFile = files[0];
                    outFile = files[1];
                } else {
                    inFile = files[0].Replace('/', '\\');
                    outFile = files[1].Replace('/', '\\');
                }

                // Only checks that a dot exists; the extension is actually validated by the load
                // switch below. A missing file is reported here as a usage error (exit 1) rather
                // than as FILE_NOT_FOUND.
                if (inFile.LastIndexOf('.') < 0)
                {
                    throw new UsageException("Input file must have an CSV TSV XLS XLSX or ODS extension.");
                }
                if (!File.Exists(inFile))
                {
                    throw new UsageException("Input file not found.");
                }
                if (outFile.LastIndexOf('.') < 0)
                {
                    throw new UsageException("Output file must have an CSV TSV XLS XLSX or ODS extension.");
                }

                // UTF-8 is the default. Encoding.GetEncoding throws ArgumentException for an
                // unknown name, which is turned into a usage error.
                System.Text.Encoding enc = System.Text.Encoding.UTF8;
                if (fileEncoding != null)
                {
                    try
                    {
                        enc = System.Text.Encoding.GetEncoding(fileEncoding);
                    }
                    catch (System.ArgumentException)
                    {
                        throw new UsageException("Invalid character encoding: " + fileEncoding);
                    }
                }

                // Read input file
                bool inputIsUnstyled = false;
                // The extension is everything from the last dot and is lowercased, so "Book.XLSX"
                // gives ".xlsx". A name ending in a bare dot gives "." and falls to the default
                // case.
                ExcelFile xlFile = new ExcelFile();
                string inExt = inFile.Substring(inFile.LastIndexOf('.')).ToLowerInvariant();
                switch (inExt)
                {
                    case ".csv":
                        // The reader is opened with byte order mark detection, so a BOM in the
                        // file overrides the chosen encoding. CSV and TSV carry no styling, so
                        // they are flagged for autofit and header styling later.
                        xlFile.LoadCsv(new StreamReader(inFile, enc, true), CsvType.CommaDelimited);
                        inputIsUnstyled = true;
                        break;

                    case ".tsv":
                        xlFile.LoadCsv(new StreamReader(inFile, enc, true), CsvType.TabDelimited);
                        inputIsUnstyled = true;
                        break;

                    case ".xls":
                        xlFile.LoadXls(inFile, XlsOptions.None);
                        break;

                    case ".xlsx":
                        xlFile.LoadXlsx(inFile, XlsxOptions.PreserveKeepOpen);
                        break;

                    case ".ods":
                        xlFile.LoadOds(inFile, OdsOptions.None);
                        break;

                    default:
                        throw new UsageException("Input file must have an CSV TSV XLS XLSX or ODS extension.");
                }

                // Format and filter file
                if (languages == null)
                {
                    // With no language list the data is saved unchanged, apart from autofitting
                    // columns of plain-text input.
                    if (inputIsUnstyled)
                    {
                        foreach (var ws in xlFile.Worksheets)
                        {
                            PrettifyWorksheetSimple(ws);
                        }
                    }
                }
                else
                {
                    // Example: "en,ja,[pos]" yields requested {en, ja, pos} and required {en, ja}.
                    // With --optional the required list stays empty, which skips every
                    // required-language check later.
                    string[] requestedLanguages = GetLanguageList(languages, false);
                    string[] requiredLanguages = new string[0] {};
                    if (!allLangOptional)
                    {
                        requiredLanguages = GetLanguageList(languages, true);
                    }

                    if (worksheet == null)
                    {
                        // If they didn't specify a worksheet then use all of them
                        foreach (var ws in xlFile.Worksheets)
                        {
                            // Don't bother with empty worksheets
                            if (ws.Rows.Count > 0)
                            {
                                UpdateWorksheet(ws, requestedLanguages, requiredLanguages, reorderColumns, removeLangHeader, inputIsUnstyled, autoFindLangHeader);
                            }
                        }
                    }
                    else
                    {
                        // Find the worksheet to load (index or name)
                        ExcelWorksheet ws = null;
                        try
                        {
                            // Tries the argument as a worksheet name first. An
                            // ArgumentOutOfRangeException from the indexer is swallowed, so the
                            // index lookup can be tried next.
                            ws = xlFile.Worksheets[worksheet];
                        }
                        catch (System.ArgumentOutOfRangeException)
                        {
                        }
                        if (ws == null)
                        {
                            try
                            {
                                // Falls back to a 0-based index. A parse failure or an
                                // out-of-range index is swallowed, leaving ws null for the error
                                // below.
                                ws = xlFile.Worksheets[Int32.Parse(worksheet)];
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        if (ws == null)
                        {
                            throw new UsageException("Cannot find worksheet with specified name or index: " + worksheet);
                        }

                        // Now remove all other worksheets
                        while (xlFile.Worksheets[0].Name != ws.Name)
                        {
                            xlFile.Worksheets[0].Delete();
                        }
                        while (xlFile.Worksheets.Count > 1)
                        {
                            xlFile.Worksheets[1].Delete();
                        }
                        // Don't bother with empty worksheets
                        if (ws.Rows.Count > 0)
                        {
                            UpdateWorksheet(ws, requestedLanguages, requiredLanguages, reorderColumns, removeLangHeader, inputIsUnstyled, autoFindLangHeader);
                        }
                    }
                }

                // Save modified file
                string outExt = outFile.Substring(outFile.LastIndexOf('.')).ToLowerInvariant();
                switch (outExt)
                {
                    case ".csv":
                        // With the default Encoding.UTF8 the StreamWriter writes a byte order mark
                        // at the start of the CSV or TSV file.
                        xlFile.SaveCsv(new StreamWriter(outFile, false, enc), CsvType.CommaDelimited);
                        break;

                    case ".tsv":
                        xlFile.SaveCsv(new StreamWriter(outFile, false, enc), CsvType.TabDelimited);
                        break;

                    case ".xls":
                        xlFile.SaveXls(outFile);
                        break;

                    case ".xlsx":
                        xlFile.SaveXlsx(outFile);
                        break;

                    case ".ods":
                        xlFile.SaveOds(outFile);
                        break;

                    default:
                        throw new UsageException("Output file must have an CSV TSV XLS XLSX or ODS extension.");
                }

                // Reached only when the whole pipeline, including the save, completed without
                // throwing.
                exitValue = ExitValue.SUCCESS;
            }
            catch (UsageException ex)
            {
                // The catch blocks run in order, so UsageException and FileNotFoundException are
                // picked out before the general case. Only the general case prints the full
                // exception text with its stack trace.
                OutputError(errFile, ex.Message);
                exitValue = ExitValue.USAGE_ERROR;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                OutputError(errFile, "File not found: " + ex.FileName);
                exitValue = ExitValue.FILE_NOT_FOUND;
            }
            catch (Exception ex)
            {
                OutputError(errFile, ex.ToString());
                exitValue = ExitValue.GENERIC_ERROR;
            }

            // Exits with the chosen code, so Run never returns to Main.
            Environment.Exit((int)exitValue);
        }

        /// <summary>
        /// Sends a message to the error file if one is set, overwriting it, otherwise to standard
        /// error. If the file cannot be written, the write failure is reported and the original
        /// message still goes to standard error.
        /// </summary>
        private void OutputError(string errFile, string message)
        {
            if (errFile != null)
            {
                try
                {
                    TextWriter writer = new StreamWriter(errFile, false, System.Text.Encoding.UTF8);
                    writer.WriteLine(message);
                    writer.Close();
                    return;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Failed to write error file: " + ex.Message);
                }
            }

            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// Splits the list on spaces, tabs, newlines and commas, dropping empty pieces. An entry
        /// such as "[pos]" (longer than two characters) marks the optional last item. It is
        /// unwrapped to "pos" when requiredOnly is false and left out when true. Any entry after it
        /// throws.
        /// </summary>
        private string[] GetLanguageList(string languages, bool requiredOnly)
        {
            char[] sep = " \t\r\n,".ToCharArray();
            string[] all = languages.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            List<string> sel = new List<string>(all.Length);
            bool optional = false;
            foreach (string s in all)
            {
                if (optional)
                {
                    throw new UsageException("There can only be one optional language entry, and it must be the last one");
                }
                if (s.Length > 2 && s.StartsWith("[") && s.EndsWith("]"))
                {
                    optional = true;
                    if (!requiredOnly)
                    {
                        sel.Add(s.Substring(1, s.Length - 2));
                    }
                }
                else
                {
                    sel.Add(s);
                }
            }

            return sel.ToArray();
        }

        /// <summary>
        /// Builds the header text used in error messages, e.g. {en, ja, pos} gives "lang:en,
        /// lang:ja, pos". The final ", " is cut off, and an empty list gives "".
        /// </summary>
        private string GetLanguageString(string[] languages)
        {
            string s = "";
            foreach (string lang in languages)
            {
                if (lang == "pos")
                {
                     s = s + "pos" + ", ";
                }
                else
                {
                    s = s + "lang:" + lang + ", ";
                }
            }

            if (s.Length <= 0)
            {
                return s;
            }
            else
            {
                return s.Substring(0, s.Length - 2);
            }
        }

        /// <summary>
        /// Rewrites one sheet in place. actualLanguages maps each column index to its language
        /// code, with "" for columns that are not language columns. Every later step (checks,
        /// reorder or delete, styling) relies on that mapping.
        /// </summary>
        private void UpdateWorksheet(ExcelWorksheet ws, string[] requestedLanguages, string[] requiredLanguages, bool reorderColumns, bool removeLangHeader, bool inputIsUnstyled, bool autoFindLangHeader)
        {
            // With --nofindheader any existing first row is treated as data and a header row is
            // always inserted above it.
            string[] actualLanguages = autoFindLangHeader ? GetLanguages(ws) : null;

            if (actualLanguages == null)
            {
                // We don't have a language header. We need to check to see if the raw data is the right set already
                // and add a new language header
                if (ws.Rows[0].AllocatedCells.Count < requiredLanguages.Length)
                {
                    string s = GetLanguageString(requiredLanguages);
                    throw new UsageException(String.Format("Worksheet {0}: expecting {1} columns ({2}) but found {3}", ws.Name, requiredLanguages.Length, s, ws.Rows[0].AllocatedCells.Count));
                }

                // An exact match in width uses the required list, otherwise the requested list.
                // With requested {en, ja, pos} and required {en, ja}, a 2-cell row is labelled en,
                // ja and a 3-cell row en, ja, pos.
                string[] languages = ws.Rows[0].AllocatedCells.Count == requiredLanguages.Length && requiredLanguages.Length > 0 ? requiredLanguages : requestedLanguages;

                // Inserts a blank row 0 and fills it with bold headers, then re-reads the header
                // so the mapping comes from the same parser as a found header.
                ws.Rows[0].InsertEmpty(1);
                for (int i = 0; i < languages.Length; i++)
                {
                    ExcelCell c = ws.Cells[0, i];
                    c.Value = languages[i]=="pos" ? "pos" : "lang:" + languages[i];
                    c.Style.Font.Weight = 700;
                }

                actualLanguages = GetLanguages(ws);
            }
            else
            {
                // Rewrites recognised header cells in normalised form, e.g. " Lang:EN " becomes
                // "lang:en". Cells that are not language headers are left untouched.
                for (int i = 0; i < actualLanguages.Length; i++)
                {
                    if (actualLanguages[i] != "")
                    {
                        ExcelCell c = ws.Cells[0, i];
                        c.Value = actualLanguages[i] == "pos" ? "pos" : "lang:" + actualLanguages[i];
                    }
                }
            }

            if (requiredLanguages.Length > 0)
            {
                // Skipped with --nofindheader, where the header was just built from the language
                // lists themselves.
                if (autoFindLangHeader)
                {
                    EnsureHasLanguages(ws, actualLanguages, requiredLanguages);
                }
            }

            if (reorderColumns)
            {
                // Reordering puts columns in requested order; the alternative keeps the original
                // order and only drops unwanted columns.
                ReorderColumns(ws, actualLanguages, requestedLanguages);
            }
            else
            {
                DeleteColumns(ws, actualLanguages, requestedLanguages);
            }

            // Header styling and autofit are applied only to CSV and TSV input, so workbook
            // formats keep their own formatting.
            if (inputIsUnstyled)
            {
                // We reload the actual languages as we may have reordered or removed some, and they
                // may have originally been blank and therefore not getting the "lang:" prefix.
                actualLanguages = GetLanguages(ws);
                PrettifyWorksheet(ws, actualLanguages);
            }

            if (removeLangHeader)
            {
                // The header is removed only after reordering and styling, since both depend on
                // it.
                ws.Rows[0].Delete();
            }

            DeleteTrailingEmptyRows(ws);
        }

        /// <summary>
        /// Deletes rows from the bottom while every allocated cell is null or whitespace, stopping
        /// at the first row with content. A row with no allocated cells counts as empty.
        /// </summary>
        private void DeleteTrailingEmptyRows(ExcelWorksheet ws)
        {
            while (ws.Rows.Count > 0)
            {
                bool allEmpty = true;
                ExcelRow r = ws.Rows[ws.Rows.Count - 1];
                var cells = r.AllocatedCells;
                foreach (ExcelCell c in cells)
                {
                    if (c.Value != null)
                    {
                        // Null values can occur when trailing rows have previously had content.
                        if (c.Value.ToString().Trim() != "")
                        {
                            allEmpty = false;
                            break;
                        }
                    }
                }
                if (!allEmpty)
                {
                    break;
                }
                r.Delete();
            }
        }

        /// <summary>
        /// Autofits as many columns as the second row has allocated cells, or as the first row has
        /// when there is only one. A sheet with no rows is left alone.
        /// </summary>
        private void PrettifyWorksheetSimple(ExcelWorksheet ws)
        {
            if(ws.Rows.Count < 1)
            {
                return;
            }

            var labelsRow = (ws.Rows.Count == 1) ? ws.Rows[0] : ws.Rows[1];
            for (int i = 0; i < labelsRow.AllocatedCells.Count; i++)
            {
                ws.Columns[i].AutoFit();
            }
        }
        
        /// <summary>
        /// Styles each allocated header cell with bold text, a solid fill and a thin black outside
        /// border, then autofits one column per entry in actualLanguages.
        /// </summary>
        private void PrettifyWorksheet(ExcelWorksheet ws, string[] actualLanguages)
        {
            var cells = ws.Rows[0].AllocatedCells;
            foreach (var cell in cells)
            {
                cell.Style.Font.Weight = 700;
                cell.Style.FillPattern.SetSolid(System.Drawing.Color.FromArgb(0x99, 0xcc, 0xff));
                cell.SetBorders(MultipleBorders.Outside, System.Drawing.Color.Black, LineStyle.Thin);
            }
            for (int i = 0; i < actualLanguages.Length; i++)
            {
                ws.Columns[i].AutoFit();
            }
        }

        /// <summary>
        /// Returns null when there is no row, no cell in row 0, or no "lang:" header. Otherwise
        /// each entry is the lowercased code or "" for that column. Example: " Lang:EN ", "notes",
        /// "pos", "lang:ja" gives {"en", "", "pos", "ja"}.
        /// </summary>
        private string[] GetLanguages(ExcelWorksheet ws)
        {
            // Does the worksheet have at least one row?
            if (ws.Rows.Count < 1)
            {
                return null;
            }
            // ..and the first row has at least one cell?
            var cells = ws.Rows[0].AllocatedCells;
            if (cells.Count < 1)
            {
                return null;
            }

            // Try interpreting all the cells in the first row as language headings...
            bool found = false;
            int matchCount = 0;
            string[] actualLanguages = new string[cells.Count];
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i] == null || cells[i].Value == null)
                {
                    actualLanguages[i] = "";
                    continue;
                }

                string header = cells[i].Value.ToString().Trim().ToLowerInvariant();
                // Requiring more than five characters rejects a bare "lang:" with no code.
                if (header.Length > 5 && header.StartsWith("lang:"))
                {
                    matchCount += 1;
                    actualLanguages[i] = header.Substring(5);
                    found = true;
                }
                else if(header == "pos")
                {
                    matchCount += 1;
                    actualLanguages[i] = header;
                    // "pos" is a valid language so we may still have an "ej" engine, so we can't say found.
                    // "found" only if there is also a lang: column
                }
                else
                {
                    // Doesn't look like a language column - ignore it
                    actualLanguages[i] = "";
                }
            }

            // A row of only "pos" cells is not treated as a header, so the caller handles it as
            // data.
            if (!found)
            {
                return null;
            }

            return actualLanguages;
        }

        /// <summary>
        /// Collects every required code missing from actualLanguages into one message. Example:
        /// required {en, ja} against {"en", "", "pos"} throws "required languages not found: ja ".
        /// A null actualLanguages reports them all.
        /// </summary>
        private void EnsureHasLanguages(ExcelWorksheet ws, string[] actualLanguages, string[] requiredLanguages)
        {
            string missing = "";
            foreach (string req in requiredLanguages)
            {
                bool found = false;
                if (actualLanguages != null)
                {
                    foreach (string act in actualLanguages)
                    {
                        if (act == req)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    missing = missing + req + " ";
                }
            }

            if (missing != "")
            {
                throw new UsageException(String.Format("Worksheet {0}: required languages not found: {1}", ws.Name, missing));
            }
        }

        /// <summary>
        /// Builds the requested columns at the left in order, then deletes everything to their
        /// right. A requested code with no matching column is skipped, so it produces no column.
        /// Trace with actual {ja, en} and requested {en, ja}: first copy column 1 to position 0,
        /// giving en, ja, en. Then copy column 1 to position 1, giving en, ja, ja, en. Finally
        /// delete columns from 2 on, leaving en, ja.
        /// </summary>
        private void ReorderColumns(ExcelWorksheet ws, string[] actualLanguages, string[] requestedLanguages)
        {
            int n = 0;      // Number of columns inserted so far
            int v = 0;      // Destination (filtered) column

            for (int i = 0; i < requestedLanguages.Length; i++)
            {
                // If requested language is both "next" and "correct" in data we can skip it
                string requested = requestedLanguages[i];
                // While nothing has been inserted, a column already in the right place is kept as
                // it is. After an insertion, original columns have shifted, so the search path is
                // used instead.
                if (n == 0 && v < actualLanguages.Length && actualLanguages[v] == requested)
                {
                    v += 1;
                }
                else
                {
                    // Find the index into available actual columns for the requested language
                    int j = 0;
                    // Uses the first column whose code matches, so a duplicated language keeps
                    // only its first copy.
                    for (; j < actualLanguages.Length; j++)
                    {
                        if (requested == actualLanguages[j])
                        {
                            break;
                        }
                    }
                    // if we found a matching column...
                    if (j < actualLanguages.Length)
                    {
                        // Original column j now sits at n + j because n copies were inserted to
                        // its left.
                        ws.Columns[v].InsertCopy(1, ws.Columns[n + j]);
                        v += 1;
                        n += 1;
                    }
                }
            }

            // Now delete remaining unrequired columns
            for (int i = ws.CalculateMaxUsedColumns() - 1; i >= v; i--)
            {
                ws.Columns[i].Delete();
            }
        }


        /// <summary>
        /// Keeps columns in their original order and deletes those whose code is not requested,
        /// including "" columns. Trace with actual {en, "", ja, pos} and requested {en, ja}: keep
        /// en; delete the column at 1; keep ja; delete pos at index 2. The result is en, ja.
        /// </summary>
        private void DeleteColumns(ExcelWorksheet ws, string[] actualLanguages, string[] requestedLanguages)
        {
            int v = 0;      // Destination (filtered) column

            for (int i = 0; i < actualLanguages.Length; i++)
            {
                int j = 0;
                for (; j < requestedLanguages.Length; j++)
                {
                    if (actualLanguages[i] == requestedLanguages[j])
                    {
                        break;
                    }
                }
                if (j < requestedLanguages.Length)
                {
                    v += 1;
                }
                else
                {
                    // After earlier deletions, original column i sits at index v, so deleting
                    // there removes it and does not advance v.
                    ws.Columns[v + 0].Delete();
                }
            }

            // Now delete remaining unrequired columns
            for (int i = ws.CalculateMaxUsedColumns() - 1; i >= v; i--)
            {
                ws.Columns[i].Delete();
            }
        }

    }

}
