/*
 * Reads groups from the first worksheet of a workbook and adds them to the given Generator, which
 * is changed in place and returned. Five header titles are checked first. Then each row from row 2
 * on becomes a new group, linked to a class when column 5 is not "Nincs" and to a room when column
 * 7 is not "-".
 */
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;

namespace Logic {
	public class ImportCsoport {
		public static Generator Import(Generator OG, ExcelWorkbook excel) {
			Generator data = new Generator(OG);

			try {
				ExcelWorksheet worksheet = excel.Worksheets[1];

				// Columns 3 and 4 are neither checked nor read. An empty cell has a null Value,
				// and the resulting exception is not an AltalanosException, so it passes up
				// uncaught.
				if (worksheet.Cells[1, 1].Value.ToString() != "Csoport neve")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 2].Value.ToString() != "Csoporttípus")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 5].Value.ToString() != "Osztálybontás")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 6].Value.ToString() != "Évfolyam neve")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 7].Value.ToString() != "Terem")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");


				for (int row = 2; row <= worksheet.Dimension.End.Row; row++) {
					// Groups added from earlier rows stay in OG when a later row throws.
					int id = OG.GenerateCsoportId();

					int osztalyid = 0;
					string eId = "";
					int teremid = 0;

					string osztalynev = worksheet.Cells[row, 5].Value.ToString().Trim();
					if (osztalynev != "Nincs") {
						// Class and room names, after trimming, must match exactly one existing
						// entry, otherwise Single throws.
						osztalyid = OG.Osztalyok.Where(x => x.Nev == osztalynev).Single().HivID;
					}

					eId = worksheet.Cells[row, 6].Value.ToString().Trim();
					// A "-" in the grade column is stored as "Na".
					if (eId == "-") eId = "Na";

					string teremnev = worksheet.Cells[row, 7].Value.ToString().Trim();
					if (teremnev != "-") {
						teremid = OG.Termek.Where(x => x.Nev == teremnev).Single().HivID;
					}

					// Column 2, the group type, is never read. Apart from the ID, name and grade,
					// every group is created with the same fixed arguments.
					OG.AddCsoport(new Csoport(id, true, 0, 0, worksheet.Cells[row, 1].Value.ToString().Trim(), 1, eId));

					if (osztalyid != 0) OG.AddCsoportOsztaly(new CsoportOsztaly(OG.GenerateCsoportOsztalyId(), id, osztalyid, true));
					if (teremid != 0) OG.AddCsoportTerem(new CsoportTerem(OG.GenerateCsoportTermekId(), id, teremid));
				}

				return OG;
			} catch (AltalanosException ex) {
				throw new AltalanosException(ex.Message);
			}
		}
	}
}
