// Stand-in for the ExcelHelper of an outside utility library that is not available here:
// it reads a workbook with NPOI.
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace UtilityLibrary
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Reads every sheet of the workbook at path into a table of its own, in sheet order: the
        /// first row gives the column names, each later row is a data row of cell texts. On
        /// failure msg holds the reason and the returned set has no tables; otherwise msg is empty.
        /// </summary>
        public static DataSet ExcelToDataSet(string path, out string msg)
        {
            msg = string.Empty;
            DataSet dataSet = new DataSet();
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    IWorkbook workbook = WorkbookFactory.Create(stream);
                    DataFormatter formatter = new DataFormatter();
                    for (int s = 0; s < workbook.NumberOfSheets; s++)
                    {
                        ISheet sheet = workbook.GetSheetAt(s);
                        DataTable table = new DataTable(sheet.SheetName);
                        IRow header = sheet.GetRow(sheet.FirstRowNum);
                        if (header != null)
                        {
                            for (int c = 0; c < header.LastCellNum; c++)
                            {
                                AddColumn(table, formatter.FormatCellValue(header.GetCell(c)).Trim());
                            }
                            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                            {
                                IRow row = sheet.GetRow(r);
                                if (row == null)
                                {
                                    continue;
                                }
                                while (table.Columns.Count < row.LastCellNum)
                                {
                                    AddColumn(table, string.Empty);
                                }
                                DataRow dataRow = table.NewRow();
                                for (int c = 0; c < row.LastCellNum; c++)
                                {
                                    dataRow[c] = formatter.FormatCellValue(row.GetCell(c));
                                }
                                table.Rows.Add(dataRow);
                            }
                        }
                        dataSet.Tables.Add(table);
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                dataSet.Tables.Clear();
            }
            return dataSet;
        }

        /// <summary>
        /// A blank or repeated header gets the table's next default name (Column1, Column2, ...).
        /// </summary>
        private static void AddColumn(DataTable table, string name)
        {
            if (name.Length == 0 || table.Columns.Contains(name))
            {
                table.Columns.Add();
            }
            else
            {
                table.Columns.Add(name);
            }
        }
    }
}
