/*
 * Moves a class score sheet between an Excel workbook and the program's data, reporting results as
 * CErrorCode values. ExportExcelFile drives Excel through COM interop to build a sheet and save
 * it. The sheet has a two-row header block holding sign code, date, class and subject in fixed
 * cells, a column-label row 3, and one pupil per row from row 4. ImportExcelFile reverses this.
 * GetExcelSheetParamOfIndex opens the file through interop to read the first sheet's name and the
 * same four header cells, then an OLE DB query reads rows 3 and below into a DataTable. The cell
 * layout written on export must match the addresses read on import.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Reflection;
using WiLogWriter;

namespace WiDataCache
{
    public class CExcelHelper
    {

        /// <summary>
        /// 获取指定excel文件声明数据
        /// </summary>
        /// <param name="filePath">excel文件路径</param>
        /// <param name="index">sheet页索引</param>
        /// <param name="sheetName">sheet页名称</param>
        /// <param name="signCode">识别号</param>
        /// <param name="datetime">日期</param>
        /// <param name="className">班级</param>
        /// <param name="subject">科目</param>
        /// <returns></returns>
        private static int GetExcelSheetParamOfIndex(string filePath,
            int index,
            ref string sheetName,
            ref string signCode,
            ref string datetime,
            ref string className,
            ref string subject)
        {
            int errCode = CErrorCode.IFAILED;
            if (!File.Exists(filePath))
            {
                return CErrorCode.INOTFIND;
            }
            // Interop worksheet indexes start at 1, so any index below 1, including the 0 passed
            // by ImportExcelFile, selects the first sheet.
            int sheetIndex = index < 1 ? 1 : index;
            Microsoft.Office.Interop.Excel.Application myExcel = null;
            Workbook myBook = null;
            try
            {
                myExcel = new Microsoft.Office.Interop.Excel.Application();
                myBook = myExcel.Workbooks.Open(filePath);
                sheetName = (myBook.Worksheets[sheetIndex] as Worksheet).Name;
                // The header cells are read from the first sheet, whatever index chose the name.
                Worksheet mySht = (Worksheet)myBook.Worksheets[1];

                Range item;
                // Cells are (row, column): C1 sign code, G1 date, C2 class, G2 subject, which are
                // the left cells of the merged pairs ExportExcelFile fills. Text returns the
                // displayed text, so the date comes back as formatted in the sheet.
                item = mySht.Cells[1, 3];
                signCode = Convert.ToString(item.Text);
                item = mySht.Cells[1, 7];
                datetime = Convert.ToString(item.Text);
                item = mySht.Cells[2, 3];
                className = Convert.ToString(item.Text);
                item = mySht.Cells[2, 7];
                subject = Convert.ToString(item.Text);
                ((_Workbook)myBook).Close(Missing.Value, Missing.Value, Missing.Value);
                // Nulling each reference after it is closed keeps the catch block from closing or
                // quitting it a second time if a later step throws.
                myBook = null;
                myExcel.Quit();
                myExcel = null;
                errCode = CErrorCode.ISUCCESS;
            }
            catch (Exception)
            {
                // Releases whatever was opened before the failure so the Excel process does not
                // stay running.
                if (myBook != null)
                    ((_Workbook)myBook).Close(Missing.Value, Missing.Value, Missing.Value);
                if (myExcel != null)
                    myExcel.Quit();
                errCode = CErrorCode.IEXCEPTION;
            }

            return errCode;
        }

        /// <summary>
        /// 读取excel文件，返回数据源
        /// </summary>
        /// <param name="filePath">目标文件路径（包含后台名称）</param>
        /// <param name="errCode">错误码 </param>
        /// <param name="signCode">识别号</param>
        /// <param name="datetime">日期</param>
        /// <param name="className">班级</param>
        /// <param name="subject">科目</param>
        /// <returns></returns>
        public static System.Data.DataTable ImportExcelFile(string filePath,
            ref int errCode,
            ref string signCode,
            ref string datetime,
            ref string className,
            ref string subject)
        {
            System.Data.DataTable dataTable = null;

            // A missing file yields an empty table rather than null, with errCode set to INOTFIND.
            if (!File.Exists(filePath))
            {
                errCode = CErrorCode.INOTFIND;
                return new System.Data.DataTable();
            }

            // The ACE provider with Excel 12.0 Xml reads .xlsx workbooks. HDR=Yes turns the first
            // row of the queried range (row 3, the label row) into column names, and IMEX=1 reads
            // mixed-type columns as text.
            string strConn =
                "Provider=Microsoft.ACE.OLEDB.12.0;" +
                "Data Source={0};" +
                "Extended Properties='Excel 12.0 Xml;HDR=Yes;IMEX=1;'";
            var connString = string.Format(strConn, filePath);
            OleDbConnection conn = new OleDbConnection(connString);
            string sheetName = "";
            // Index 0 selects the first sheet. The return code is not checked, so on failure
            // sheetName stays empty and the header values keep whatever was set before the
            // failure. errCode then reflects only the Fill below.
            GetExcelSheetParamOfIndex(filePath,
             0,
            ref sheetName,
            ref signCode,
            ref datetime,
            ref className,
            ref subject);
            // The range starts at A3 to skip the two header rows and has no end row, so every
            // filled row through column E is read. For a sheet named Sheet1 the query is SELECT *
            // FROM [Sheet1$A3:E].
            string strExcel = "SELECT * FROM [" + sheetName + "$A3:E]";
            OleDbDataAdapter adapter = new OleDbDataAdapter(strExcel, conn);
            if (dataTable == null)
            {
                dataTable = new System.Data.DataTable();
            }
            dataTable.Clear();
            try
            {
                // Fill opens and closes the unopened connection itself. Errors are logged and
                // returned as IEXCEPTION.
                adapter.Fill(dataTable);
                errCode = CErrorCode.ISUCCESS;
            }
            catch (Exception exp)
            {
                WriterLogs.WriteLogToTxt("CExcelHelper.ImportExcelFile", "WiDataCache", "CExcelHelper", 1, exp.Message);
                errCode = CErrorCode.IEXCEPTION;
            }

            return dataTable;
        }


        /// <summary>
        /// 生成excel文件
        /// </summary>
        /// <param name="filePath">目标文件路径（包含后台名称）</param>
        /// <param name="pupilCollection">学生集合</param>
        /// <param name="className">班级名称</param>
        /// <param name="subjectName">科目名称</param>
        /// <returns></returns>
        public static int ExportExcelFile(string filePath = "",
            DCPupilCollection pupilCollection = null,
            string className = "",
            string subjectName = "",
             string codeLabel = "",
            string dateLabel = "",
            string classLabel = "",
            string subjectLabel = "",
              string indexLabel = "",
            string stuNoLabel = "",
            string nameLabel = "",
            string scoreLabel = "")
        {

            int errCode = CErrorCode.IFAILED;
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            //关闭提示
            excelApp.DisplayAlerts = false;
            //创建工作簿
            Workbook wBook = excelApp.Workbooks.Add(Type.Missing);
            //创建sheet
            Microsoft.Office.Interop.Excel._Worksheet sheet =  wBook.Worksheets[1];
            Microsoft.Office.Interop.Excel.Range range = null;
            #region==0-=表头区域 格式设置====
            // 前两行
            int messageRow = 1;
            // Rows 1 and 2 get the same layout: four merged two-column cells. A:B and E:F are bold
            // gray label cells, and C:D and G:H are value cells.
            while (messageRow < 3)
            {
                range = sheet.Range["A" + messageRow, "B" + messageRow];
                range.Merge(0);
                range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                range.Cells.Interior.Color = Color.LightGray;
                range.Font.Bold = true;
                range.Borders.LineStyle = 1;
                range.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Color.FromArgb(255, 205, 220));

                range = sheet.Range["C" + messageRow, "D" + messageRow];
                range.Merge(0);
                range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                range.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Color.FromArgb(255, 205, 220));

                range = sheet.Range["E" + messageRow, "F" + messageRow];
                range.Merge(0);
                range.Font.Bold = true;
                range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                range.Cells.Interior.Color = Color.LightGray;
                range.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Color.FromArgb(255, 205, 220));

                range = sheet.Range["G" + messageRow, "H" + messageRow];
                range.Merge(0);
                range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                range.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Color.FromArgb(255, 205, 220));
                messageRow++;
            }

            // Each value goes into the left cell of its merged pair, where
            // GetExcelSheetParamOfIndex reads it back.
            sheet.Cells[1, 1] = codeLabel;
            // The sign code is the first six characters of a random file name, so each export gets
            // a new code.
            sheet.Cells[1, 3] = Path.GetRandomFileName().Substring(0, 6);
            sheet.Cells[1, 5] = dateLabel;
            // Month and day are written without leading zeros.
            sheet.Cells[1, 7] = DateTime.Now.ToString("yyyy/M/d");
            sheet.Cells[2, 1] = classLabel;
            sheet.Cells[2, 3] = className;
            sheet.Cells[2, 5] = subjectLabel;
            sheet.Cells[2, 7] = subjectName;

            range = sheet.Range["A3", "H3"];
            // Offset shifts the whole eight-cell range, so each write fills a moved block.
            // indexLabel fills A3:H3, stuNoLabel overwrites B3:I3, nameLabel C3:J3 and scoreLabel
            // D3:K3, then the null clears E3:L3. Only A3 to D3 keep labels, and that depends on
            // this order.
            range.Offset[0, 0].Cells.Value2 = indexLabel;
            range.Offset[0, 1].Cells.Value2 = stuNoLabel;
            range.Offset[0, 2].Cells.Value2 = nameLabel;
            range.Offset[0, 3].Cells.Value2 = scoreLabel;
            range.Offset[0, 4].Cells.Value2 = null;
            range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Cells.Interior.Color = Color.LightSlateGray;
            range.Borders.LineStyle = XlLineStyle.xlContinuous;
            range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlDouble;
            range.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlDouble;

            #endregion

            #region ====录入内容区域 格式设置====
            int pupilCount = 0;
            if (pupilCollection != null)
            {
                pupilCount = pupilCollection.Count;
                // Pupil i goes to row i + 4 with a 1-based number, so the first pupil lands on row
                // 4 numbered 1. A null collection leaves only the header.
                for (int i = 0; i < pupilCount; i++)
                {
                    // The same shifting pattern applies to A:D. For i = 0 the writes fill A4:D4,
                    // B4:E4, C4:F4 and D4:G4, and the null clears E4:H4. That leaves number,
                    // account, name and score in A to D.
                    range = sheet.Range["A" + (i + 4), "D" + (i + 4)];
                    range.Offset[0, 0].Cells.Value2 = (i + 1).ToString();
                    range.Offset[0, 1].Cells.Value2 = pupilCollection[i].Account;
                    range.Offset[0, 2].Cells.Value2 = pupilCollection[i].StudentName;
                    range.Offset[0, 3].Cells.Value2 = pupilCollection[i].Score;
                    range.Offset[0, 4].Cells.Value2 = null;
                    // Offset returns new ranges, so range is still A:D and only those four cells
                    // get borders.
                    range.Borders.LineStyle = XlLineStyle.xlContinuous;
                }
            }
            #endregion

            //保存工作表
            try
            {
                // An existing file is deleted first so SaveAs writes a fresh one. A failed delete
                // or save is logged and returns IEXCEPTION.
                if (File.Exists(filePath))
                    File.Delete(filePath);
                sheet.SaveAs(filePath);
                errCode = CErrorCode.ISUCCESS;
            }
            catch (Exception exp)
            {
                WriterLogs.WriteLogToTxt("CExcelHelper.ExportExcelFile", "WiDataCache", "WiLearningApi", 1, exp.Message);
                errCode = CErrorCode.IEXCEPTION;
            }

            //退出Excel
            wBook.Close(Type.Missing, Type.Missing, Type.Missing);
            // Closing the workbook and quitting run after either save outcome, so Excel is shut
            // down even when saving failed.
            excelApp.Quit();

            return errCode;
        }

    }
}
