/*
 * Adds rooms from the first worksheet to a Generator built from the one passed in, after checking
 * five header cells. Each row becomes one Terem with a generated id. Columns 2 and 3 are checked
 * in the header but never read.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;

namespace Logic
{
    public class ImportTerem
    {
        public static Generator Import(Generator OG, OfficeOpenXml.ExcelWorkbook excel)
        {
            Generator after = new Generator(OG);

            try {

                OfficeOpenXml.ExcelWorksheet ws = excel.Worksheets[1];

                // Every header mismatch raises the same message, so the message does not say which
                // column was wrong.
                if (ws.Cells[1, 1].Value.ToString() != "Helyiség neve")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 2].Value.ToString() != "Helyiség jellege")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 3].Value.ToString() != "Működési helye")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 8].Value.ToString() != "Aktív")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 9].Value.ToString() != "Egyszerre több órát lehet tartani")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                for (int rownum = 2; rownum <= ws.Dimension.End.Row; rownum++)
                {
                    int osztalyband = 0;
                    try
                    {
                        // Column 9 feeds two values: a numeric cell sets osztalyband, and text
                        // falls back to 0. For example, "3" gives osztalyband 3 and a false flag,
                        // while "Igen" gives 0 and a true flag.
                        osztalyband = Convert.ToInt32(ws.Cells[rownum, 9].Value.ToString());
                    }
                    catch
                    {
                        osztalyband = 0;
                    }
                    // Column 8 "Igen" marks the room active; an empty column 1, 8 or 9 throws
                    // outside the inner catch, and the caller's model keeps none of the rows.
                    after.AddTerem(new Terem(after.GenerateTeremId(), osztalyband, ws.Cells[rownum, 8].Value.ToString() == "Igen", ws.Cells[rownum, 9].Value.ToString() == "Igen", ws.Cells[rownum, 1].Value.ToString().Trim()));

                }

                return after;
            }
            catch (AltalanosException e)
            {
                // Only AltalanosException is caught here and re-raised with its message; other
                // exceptions reach the caller unchanged.
                throw new AltalanosException(e.Message);
            }

        }
    }
}
