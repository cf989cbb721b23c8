/*
 * Fills a new "Export" worksheet in the given package with one row for each finalized lesson slot,
 * under the headers written in row 1. It walks the timetable tables with EntitasTipus 1 whose
 * lesson is active. For each one it looks up the lesson's subject, teacher, class and group once,
 * then writes a row for every slot of that table whose status is VeglegesOra. The package is
 * returned without being saved.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Drawing;
using System.Linq;

namespace Logic
{
	public class ExportKretaOrarend
	{
		/// <summary>
		/// KRÉTA formátum szerint exportál
		/// </summary>
		public static ExcelPackage Export(Generator OG, ExcelPackage package)
		{
			
			Generator data = new Generator(OG);

			try
			{
				ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Export");

				worksheet.Cells["A1"].Value = "Hetirend";
				worksheet.Cells["B1"].Value = "Nap";
				worksheet.Cells["C1"].Value = "Óra (adott napon belül)";
				worksheet.Cells["D1"].Value = "Osztály";
				worksheet.Cells["E1"].Value = "Csoport";
				worksheet.Cells["F1"].Value = "Tantárgy";
				worksheet.Cells["G1"].Value = "Tanár";
				worksheet.Cells["H1"].Value = "Helyiség";
				worksheet.Cells["A1:H1"].Style.Font.Bold = true;

				// Row 1 holds the headers, so data starts at row 2. rowcount grows by one for each
				// written slot across all lessons, so the rows come out grouped by lesson in table
				// order.
				int rowcount = 2;

				// A table is skipped entirely unless an active lesson has the same HivID, so slots
				// of inactive lessons never reach the sheet.
				foreach (OrarendiTabla tanoratabla in OG.OrarendiTablak.Where(x => OG.Tanorak.Where(y => y.Aktiv && y.HivID == x.HivEntitasID).Any()).Where(x => x.EntitasTipus == 1))
				{
					// Each lookup uses Single(), so a missing or duplicated subject, teacher or week
					// pattern makes the method return null. A slot without a room leaves its cell empty.
					Tanora tanora = OG.Tanorak.Where(x => x.HivID == tanoratabla.HivEntitasID).Single();
					Tantargy tantargy = OG.Tantargyak.Where(x => x.HivID == tanora.HivTantargyID).Single();
					Pedagogus pedagogus = OG.Pedagogusok.Where(x => x.HivID == tanora.HivPedagogusID).Single();
					// An ID of zero or below means there is no class, which leaves column D empty;
					// the group in column E follows the same rule.
					Osztaly osztaly = tanora.HivOsztalyID <= 0 ? null : OG.Osztalyok.Where(x => x.HivID == tanora.HivOsztalyID).Single();
					Csoport csoport = tanora.HivCsoportID <= 0 ? null : OG.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

					foreach(OraHely orahely in tanoratabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra))
					{

						// The week pattern is matched by its Szam number against the slot's
						// Hetirend value, not by HivID.
						Hetirend hetirend = OG.Hetirendek.Where(x => x.Szam == orahely.Hetirend).Single();
						Terem terem = OG.Termek.Where(x => x.HivID == orahely.HivTeremID).SingleOrDefault();

						worksheet.Cells["A" + rowcount.ToString()].Value = hetirend.Nev;
						// The day is written as the text NapConverter returns for the day number,
						// and the period in column C is written as a string.
						worksheet.Cells["B" + rowcount.ToString()].Value = NapConverter.Convert(orahely.Nap);
						worksheet.Cells["C" + rowcount.ToString()].Value = orahely.Ora.ToString();
						worksheet.Cells["D" + rowcount.ToString()].Value = osztaly == null ? "" : osztaly.Nev;
						worksheet.Cells["E" + rowcount.ToString()].Value = csoport == null ? "" : csoport.Nev;
						worksheet.Cells["F" + rowcount.ToString()].Value = tantargy.Nev;
						worksheet.Cells["G" + rowcount.ToString()].Value = pedagogus.Nev;
						worksheet.Cells["H" + rowcount.ToString()].Value = terem == null ? "" : terem.Nev;

						rowcount++;
					}
				}

				return package;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
