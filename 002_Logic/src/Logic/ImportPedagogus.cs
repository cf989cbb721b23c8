/*
 * Reads teachers from the worksheet at index 1 of an Excel workbook into the given generator,
 * after checking five exact header titles. Each later row adds one teacher. The generator passed
 * in is changed in place and returned.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using OfficeOpenXml;
using System;
using System.Windows.Forms;

namespace Logic
{
    public class ImportPedagogus
    {
        public static Generator Import(Generator OG, ExcelWorkbook excel)
        {
            Generator generator = new Generator(OG);

            try
            {
                ExcelWorksheet t = excel.Worksheets[1];
                // Titles must match exactly. An empty header cell has a null Value, so ToString
                // throws a NullReferenceException, which the catch below does not handle.
                if (t.Cells[1, 1].Value.ToString() != "Neve")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 2].Value.ToString() != "Tanév")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 3].Value.ToString() != "Születési dátuma")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 4].Value.ToString() != "Anyja neve")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 5].Value.ToString() != "Oktatási azonosítója")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                for (int i = 2; i <= t.Dimension.End.Row; i++)
                {                    
                    // Column 3 is read as an Excel serial day number through FromOADate. Columns
                    // 2, 4 and 5 are checked in the header but never read.
                    OG.AddPedagogus(new Pedagogus(OG.GeneratePedagogusId(), true, false, false,  t.Cells[i, 1].Value.ToString().Trim(), DateTime.FromOADate(Convert.ToDouble(t.Cells[i, 3].Value)), 0));
                }                                
                return OG;
            }
            catch(AltalanosException ex)
            {
                throw new AltalanosException(ex.Message);
            }
        }
    }
}
