/*
 * Adds the week schedules (Hetirend) named in the first worksheet to a Generator built from the
 * one passed in, skipping names already present, and then sets the institution's week-schedule
 * count to the new total. Header and row-count problems raise AltalanosException. Other failures,
 * such as an empty name cell, propagate uncaught.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;

namespace Logic
{
    public class ImportHetirend
    {
        public static Generator Import(Generator OG, OfficeOpenXml.ExcelWorkbook excel)
        {
            Generator after = new Generator(OG);
            OfficeOpenXml.ExcelWorksheet ws;

            try
            {
                ws = excel.Worksheets[1];

                if (ws.Cells[1, 1].Value.ToString() != "Megnevezés")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                // Row 1 is the header, so a last row of 6 allows at most five names.
                if (ws.Dimension.End.Row > 6)
                    throw new AltalanosException("A rendszer maximum négy hetirendet (és a Minden héten opciót) támogatja.");

                // New ids continue from the current count: with two existing schedules, the next
                // new ones get 2 and 3.
                int startid = after.Hetirendek.Count();

                for (int rownum = 2; rownum <= ws.Dimension.End.Row; rownum++)
                {
                    string hetirendnev = ws.Cells[rownum, 1].Value.ToString().Trim();
                    if (!after.Hetirendek.Any(x => x.Nev == hetirendnev))
                    {
                        after.AddHetirend(new Hetirend(hetirendnev.Trim(), startid));
                        startid++;
                    }
                }

                after.Intezmeny.Hetirend = after.Hetirendek.Count();

                return after;
            }
            catch (AltalanosException e)
            {
                throw new AltalanosException(e.Message);
            }

        }
    }
}
