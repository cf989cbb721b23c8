/*
 * Builds timetable grids in an Excel package, one worksheet for each class, teacher, group or
 * room, depending on the requested type, in name order. Export picks the entity list and calls
 * OrarendLap for each entity. OrarendLap lays out the days across the columns and the periods down
 * the rows, using the institution's first and last day and period. It then fills each cell with
 * the names of the active lessons that have a final slot there. Any other type value adds no
 * sheets, but the package is still saved.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using OrarendGenerator.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logic {
	public class ExportOrarend {
		/// <summary>
		/// Saves the package and returns it, or returns null if any step throws, so the caller must
		/// check for null. Worksheet names come from entity names; teachers who share a name are
		/// told apart by their birth date, written after the name as the allocation import reads it,
		/// e.g. "Kiss Anna (1975.03.02)".
		/// </summary>
		public static ExcelPackage Export(Generator OG, ExcelPackage package, OrarendTipusEnum tipus) {
			Generator data = new Generator(OG);

			try {
				switch (tipus) {
					case OrarendTipusEnum.Osztaly:
						// Worksheet names have to be unique in the workbook, so two classes,
						// groups or rooms with the same name make Add throw, and the whole export
						// then returns null.
						foreach (Osztaly osztaly in OG.Osztalyok.OrderBy(x => x.Nev)) {
							ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(osztaly.Nev);
							worksheet = OrarendLap(OG, osztaly.HivID, tipus, worksheet);
						}
						break;
					case OrarendTipusEnum.Pedagogus:
						foreach (Pedagogus pedagogus in OG.Pedagogusok.OrderBy(x => x.Nev)) {
							string nev = OG.Pedagogusok.Count(x => x.Nev == pedagogus.Nev) > 1 ? pedagogus.Nev + " (" + pedagogus.SzuletesiDatum.ToString("yyyy.MM.dd") + ")" : pedagogus.Nev;
							ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(nev);
							worksheet = OrarendLap(OG, pedagogus.HivID, tipus, worksheet);
						}
						break;
					case OrarendTipusEnum.Csoport:
						foreach (Csoport csoport in OG.Csoportok.OrderBy(x => x.Nev)) {
							ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(csoport.Nev);
							worksheet = OrarendLap(OG, csoport.HivID, tipus, worksheet);
						}
						break;
					case OrarendTipusEnum.Terem:
						foreach (Terem terem in OG.Termek.OrderBy(x => x.Nev)) {
							ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(terem.Nev);
							worksheet = OrarendLap(OG, terem.HivID, tipus, worksheet);
						}
						break;
					default:
						break;
				}

				package.Save();
				return package;
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Fills ws and returns the same worksheet. entitasId is the HivID of the class, teacher,
		/// group or room, as selected by tipus.
		/// </summary>
		private static ExcelWorksheet OrarendLap(Generator OG, int entitasId, OrarendTipusEnum tipus, ExcelWorksheet ws) {
			ws.Cells[1, 1].Value = "";

			// Column 1 holds the period labels, so LegelsoNap goes in column 2 and each later day
			// takes the next column; for example, days 1 to 5 fill columns B to F.
			for (int i = OG.Intezmeny.LegelsoNap, col = 2; i <= OG.Intezmeny.LegutolsoNap; i++, col++) {
				ws.Cells[1, col].Value = NapConverter.Convert(i);
				ws.Cells[1, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
				ws.Cells[1, col].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

				ws.Column(col).Width = 30;
			}

			// The first ten header columns are bolded whatever the number of days.
			ws.Cells[1, 1, 1, 10].Style.Font.Bold = true;

			// Periods run down from row 2, each labelled like "3." and 60 points high.
			for (int j = OG.Intezmeny.LegelsoOra, row = 2; j <= OG.Intezmeny.LegutolsoOra; j++, row++) {
				ws.Cells[row, 1].Value = j.ToString() + ".";
				ws.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
				ws.Cells[row, 1].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

				ws.Row(row).Height = 60;
			}

			for (int acol = OG.Intezmeny.LegelsoNap, col = 2; acol <= OG.Intezmeny.LegutolsoNap; acol++, col++) {
				for (int arow = OG.Intezmeny.LegelsoOra, row = 2; arow <= OG.Intezmeny.LegutolsoOra; arow++, row++) {
					ws.Cells[row, col].Value = "";
					bool elso = false;

					List<Tanora> tanorak = new List<Tanora>();
					// In the class, teacher and group views, lessons are first narrowed by owner.
					// A class view takes the class's own lessons, lessons of groups linked to it
					// through CsoportOsztalyok, and lessons of groups whose nonzero
					// DisztinktCsopID is linked to it through DisztinktCsoportOsztalyok.
					if (tipus == OrarendTipusEnum.Osztaly || tipus == OrarendTipusEnum.Pedagogus || tipus == OrarendTipusEnum.Csoport) {
						tanorak = OG.Tanorak.Where(x => x.Aktiv).Where(x => x.HivOsztalyID == entitasId && tipus == OrarendTipusEnum.Osztaly ||
															   OG.CsoportOsztalyok.Where(y => y.OsztalyID == entitasId && y.CsoportID == x.HivCsoportID).Count() > 0 && tipus == OrarendTipusEnum.Osztaly ||
															   OG.Csoportok.Where(y => y.HivID == x.HivCsoportID && y.DisztinktCsopID != 0 && OG.DisztinktCsoportOsztalyok.Where(z => z.DisztinktCsopID == y.DisztinktCsopID && z.OsztalyID == entitasId).Count() > 0).Count() > 0 && tipus == OrarendTipusEnum.Osztaly ||
																x.HivPedagogusID == entitasId && tipus == OrarendTipusEnum.Pedagogus ||
																x.HivCsoportID == entitasId && tipus == OrarendTipusEnum.Csoport).ToList();

						// A lesson is then kept only if its one timetable table of type 0 or 1 has
						// a final slot at this day and period. If a lesson has no such table or
						// more than one, Single throws and the export returns null.
						tanorak = tanorak.Where(x => OG.OrarendiTablak.Where(y => y.HivEntitasID == x.HivID && (y.EntitasTipus == 1 || y.EntitasTipus == 0)).Single().OraHelyek.Where(z => z.Nap == acol && z.Ora == arow && z.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Any()).ToList(); ;
					} else {
						// The room view does not filter by owner: it keeps every active lesson
						// with a final slot at this day and period in this room.
						tanorak = OG.Tanorak.Where(x => x.Aktiv).Where(x => OG.OrarendiTablak.Where(y => y.HivEntitasID == x.HivID && (y.EntitasTipus == 1 || y.EntitasTipus == 0)).Single().OraHelyek.Where(z => z.Nap == acol && z.Ora == arow && z.HivTeremID == entitasId && z.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Any()).ToList(); ;
					}


					if (tanorak.Count > 0) {
						// When several lessons share a cell, the row is made taller and the font
						// smaller so they fit.
						if (tanorak.Count > 1) {
							ws.Row(row).Height = 90;
							ws.Cells[row, col].Style.Font.Size = 8;
						}
						foreach (Tanora tanora in tanorak) {
							var hetirend = 0;

							if (tipus == OrarendTipusEnum.Osztaly || tipus == OrarendTipusEnum.Pedagogus || tipus == OrarendTipusEnum.Csoport) {
								// The slot's week-pattern number is passed on to TanoraNeve.
								// Single here requires exactly one matching final slot per lesson
								// in this cell.
								hetirend = OG.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && (x.EntitasTipus == 1 || x.EntitasTipus == 0)).Single().OraHelyek.Where(z => z.Nap == acol && z.Ora == arow && z.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Single().Hetirend;
							} else {
								hetirend = OG.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && (x.EntitasTipus == 1 || x.EntitasTipus == 0)).Single().OraHelyek.Where(z => z.Nap == acol && z.Ora == arow && z.HivTeremID == entitasId && z.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Single().Hetirend;
							}


							// Entries after the first are separated by a line break. The last
							// argument tells TanoraNeve whether this lesson is the only one in the
							// cell.
							if (elso) {
								ws.Cells[row, col].Value += "\n";
							}
							ws.Cells[row, col].Value += OG.TanoraNeve(tanora.HivID, acol, arow, hetirend, tipus, tanorak.Count == 1);
							elso = true;
						}
					}

					// Text wrapping is what makes the line breaks between lessons show in the
					// cell.
					ws.Cells[row, col].Style.WrapText = true;
					ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
					ws.Cells[row, col].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				}

			}
			return ws;
		}
	}
}
