/*
 * Builds a timetable by placing lessons one at a time into day, period, rotation and room slots of
 * a Generator model. OrarendGeneralas copies the input, drops inactive entities and tables whose
 * owner is gone, and runs a fixed chain of preparation steps. It then loops: it recomputes slot
 * and table priorities, takes the top-priority lesson table, finds a slot through the
 * GetNapOraHetirend family and TeremSearch, and records it with TanoraAdatokBetetel. Three saved
 * copies of the model serve as restore points, and a failed search raises ExtraPrioritas or
 * StatuszPrioritas on them before the loop resumes from one. Errors inside its steps come back as
 * a message in SzabalyList on the input object instead of an exception.
 */
namespace OrarendGenerator.Classes
{
	using OrarendGenerator.Enums;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Xml.Serialization;


	public partial class OrarendGeneratorHelper : IDisposable
	{
		/// <summary>
		/// A table is kept only if its owner is among the model's entities of that type; code 1
		/// is a placed lesson's table.
		/// </summary>
		private bool VeglegesTablakTisztazasa(OrarendiTabla tabla, Generator g)
		{
			// Tables whose EntitasTipus matches none of the seven listed kinds fall to default and
			// are dropped by the filter that calls this.
			switch (tabla.EntitasTipus)
			{
				case (int)OrarendTipusEnum.Tanora:
				// Empty-lesson tables are checked against the lessons list too, since both kinds
				// hold a lesson's ID in HivEntitasID.
				case (int)OrarendTipusEnum.Ures:
					return g.Tanorak.Any(y => y.HivID == tabla.HivEntitasID);
				case (int)OrarendTipusEnum.Pedagogus:
					return g.Pedagogusok.Any(y => y.HivID == tabla.HivEntitasID);
				case (int)OrarendTipusEnum.Tantargy:
					return g.Tantargyak.Any(y => y.HivID == tabla.HivEntitasID);
				case (int)OrarendTipusEnum.Csoport:
					return g.Csoportok.Any(y => y.HivID == tabla.HivEntitasID);
				case (int)OrarendTipusEnum.Osztaly:
					return g.Osztalyok.Any(y => y.HivID == tabla.HivEntitasID);
				case (int)OrarendTipusEnum.Terem:
					return g.Termek.Any(y => y.HivID == tabla.HivEntitasID);
				default:
					return false;
			}
		}

		/// <summary>
		/// Whether a lesson of a sibling group may join a slot: its teacher and the room TeremSearch
		/// gives it are free from period elsoOra to utolsoOra, in the rotation and in every week
		/// (rotation 0). A slot counts as taken where the table fold treats it as not possible.
		/// </summary>
		private bool DisztinktTanoraSzabad(Generator kimenet, Tanora tanora, int Nap, int elsoOra, int utolsoOra, int Hetirend)
		{
			// TeremSearch runs for the first period only. A result of 0 means no room, and the &&
			// then returns false without scanning any table.
			int terem = TeremSearch(kimenet, tanora, Hetirend, Nap, elsoOra);
			// && binds tighter than ||, so a table passes when it is this teacher's table or this
			// room's table. All is true on an empty sequence, so periods with no matching slot
			// rows count as free. Example: elsoOra 3, utolsoOra 4, Hetirend 2 checks the slots of
			// periods 3 and 4 in rotation 2 and in rotation 0.
			return terem > 0 && kimenet.OrarendiTablak
				.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Pedagogus && x.HivEntitasID == tanora.HivPedagogusID || x.EntitasTipus == (int)OrarendTipusEnum.Terem && x.HivEntitasID == terem)
				.SelectMany(x => x.OraHelyek.Where(y => y.Nap == Nap && y.Ora >= elsoOra && y.Ora <= utolsoOra && (y.Hetirend == Hetirend || y.Hetirend == 0)))
				.All(y => OrahelyStatuszCompare(y.OraHelyStatusz, OrarendSzerkesztoOraHelyStatusz.LehetsegesOra) != OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra);
		}

		/// <summary>
		/// Main generation loop. Each pass picks the lesson table with the highest priority, takes
		/// the one lesson tied to it and places it in a day, period, rotation and room. When
		/// placement fails, it restores a saved Generator with raised ExtraPrioritas values and
		/// retries. The method only ever returns a Generator, and errors are reported through
		/// SzabalyList entries.
		/// </summary>
		public Generator OrarendGeneralas(Generator bemenet)
		{
			// This is cleared on the input object itself before copying, so the caller sees it
			// reset even when the run ends early.
			bemenet.FinishedPartially = false;

			// Later work goes to this copy. The error paths below discard it and return bemenet
			// instead.
			Generator kimenet = new Generator(bemenet);

			Generator elozo = null;
			int loepteto = 0;

			bool firstManualPass = false;

			// Inactive entities are dropped first. The table filter below then checks owners
			// against these already filtered lists, so tables of inactive entities are removed
			// too.
			kimenet.Csoportok = kimenet.Csoportok.Where(x => x.Aktiv).ToList();
			kimenet.Osztalyok = kimenet.Osztalyok.Where(x => x.Aktiv).ToList();
			kimenet.Pedagogusok = kimenet.Pedagogusok.Where(x => x.Aktiv).ToList();
			kimenet.Tantargyak = kimenet.Tantargyak.Where(x => x.Aktiv).ToList();
			kimenet.Termek = kimenet.Termek.Where(x => x.Aktiv).ToList();
			kimenet.Tanorak = kimenet.Tanorak.Where(x => x.Aktiv).ToList();
			kimenet.OrarendiTablak = kimenet.OrarendiTablak.Where(x => VeglegesTablakTisztazasa(x, kimenet)).ToList();

			// PrioritasTabla gets one slot per day and period, built period by period. Example:
			// periods 1 to 7 and days 1 to 5 give 35 slots, with period 1 for days 1 to 5 first.
			OrarendiTabla PrioritasTabla = new OrarendiTabla();

			List<OraHely> OraHelyek = new List<OraHely>();

			for (int ora = kimenet.Intezmeny.LegelsoOra; ora <= kimenet.Intezmeny.LegutolsoOra; ora++)
			{
				for (int nap = kimenet.Intezmeny.LegelsoNap; nap <= kimenet.Intezmeny.LegutolsoNap; nap++)
				{
					OraHelyek.Add(new Classes.OraHely(nap, ora));
				}
			}

			PrioritasTabla.OraHelyek = OraHelyek;

			// Sum of weekly hours on active lessons before preparation. maxOraszam stays fixed as
			// the base of the progress percentage, and korabbiOraszam later keeps the lowest
			// remaining total seen at a failure.
			double korabbiOraszam = kimenet.Tanorak.Sum(x => x.Oraszam);

			double oraszamOsszesen = korabbiOraszam;

			double maxOraszam = korabbiOraszam;

			try
			{
				// PrioritasSzamolo must run before the 900000 check below, because that check
				// reads the Prioritas it sets.
				kimenet = Disztinktalas(kimenet);
				kimenet = NemAktivTermekJavitasa(kimenet);
				kimenet = LefoglaltTanorakKonvertalas(kimenet);
				kimenet = TanoraOrahelyFrissites(kimenet);
				kimenet = PrioritasSzamolo(kimenet);
				bool biztosmegorok = false;
				// A lesson table at 900000 or above counts as having no possible slot because of
				// pre-booked lessons. Every such lesson is reported, and then generation stops
				// before any placement.
				foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.Prioritas >= 900000).OrderByDescending(x => x.Prioritas))
				{
					biztosmegorok = true;
					kimenet.SzabalyList = kimenet.SzabalyList.Select(x => x).ToList();
					kimenet.SzabalyList.Add("Az alábbi tanórának nincs megfelelő hely az órarendben a már lefoglalt órák miatt: " + kimenet.TanoraNeve(xtabla.HivEntitasID));
				}
				if (biztosmegorok)
				{
					return kimenet;
				}
				kimenet = VeglegesenUresAdatokBetoltese(kimenet);
				kimenet = TanorakTobbOsztalyBeallitasa(kimenet);
				kimenet = NemMegfeleloOraszamokJavitasa(kimenet);
				kimenet = UtkozoTanarDisztinktCsoportokSzetszedes(kimenet);
				// elozo is the restart point for stalled runs. Because it is taken after
				// preparation, a restart redoes placement but not preparation.
				elozo = new Generator(kimenet);
				// This value is overwritten at the top of the first pass.
				oraszamOsszesen = Convert.ToInt32(kimenet.Tanorak.Sum(x => x.Oraszam));
			}
			catch
			{
				// On any failure in preparation, the input object itself is returned with
				// SzabalyList replaced by a copy carrying code 10001, so no partly prepared state
				// comes out.
				kimenet = bemenet;
				kimenet.SzabalyList = kimenet.SzabalyList.Select(x => x).ToList();
				kimenet.SzabalyList.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10001");
				return kimenet;
			}
			
			// manualis is the restore point for a full restart. manualis2 is a nearer checkpoint,
			// retaken on passes whose picked table has a priority below 50000.
			var manualis = new Generator(kimenet);
			Generator manualis2 = new Generator(kimenet);

			// eddigi holds the prepared total. The stall check below runs only while it differs
			// from maxOraszam, and a stall restart sets the two equal, which turns that check off
			// for the rest of the run.
			double eddigi = kimenet.Tanorak.Sum(x => x.Oraszam);
			double eddigi2 = 0;
			// Futtatasszam counts runs, from the first, for the log. BefejezhetetlenFutasE and
			// BefejezhetetlenFutasDarab track how many passes in a row left the remaining hours
			// unchanged.
			int Futtatasszam = 1;
			double BefejezhetetlenFutasE = 0;
			int BefejezhetetlenFutasDarab = 0;
			// The loop has no bound of its own. It ends only through a break, a return from a
			// catch, or the abort check.
			for (int i = 0; true; i++)
			{
				// A run stopped by aborting its thread ends here too: under Mono an abort that
				// arrives inside one of the catch blocks below can be lost while the thread stays
				// marked, and later aborts are then ignored.
				if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
					return kimenet;
				try
				{
					oraszamOsszesen = kimenet.Tanorak.Sum(x => x.Oraszam);
					// eddigi2 is the share already placed, in percent: with maxOraszam 120 and 30
					// hours left, 100 - 30 / 120 * 100 = 75.
					eddigi2 = 100 - (oraszamOsszesen / maxOraszam * 100);
					kimenet.AddLog(i.ToString() + ". lépés - " + oraszamOsszesen + "/" + maxOraszam + " - " + eddigi2 + "%");
					if (MindenTanoraNulla(kimenet))
					{
						// When free gaps are allowed or no required slot is left unfilled, the
						// result counts as complete at 100 percent.
						if (kimenet.SzabadLyukasora || NincsKotelezoOrahely(kimenet))
						{
							kimenet.AddLog("Generálás véget ért!");
							kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
							kimenet.FinishedPartially = false;
							kimenet.FinishedPercentage = 100;
							kimenet.Kesz = true;
							break;
						}
						else if (kimenet.MinimumReadyStatus <= eddigi2)
						{
							kimenet.AddLog("Generálás véget ért!");
							kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
							kimenet.Kesz = true;
							break;
						}
						else
						{
							// Only class tables with a required slot in rotation 0 qualify. Every
							// required slot of such a table, in any rotation, is then handed to
							// SwitcherForSpace together with the elozo snapshot.
							foreach (var xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly).Where(x => x.OraHelyek.Count(y => y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra && y.Hetirend == 0) > 0))
							{
								foreach (OraHely xoh in xtabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
								{
									kimenet = SwitcherForSpace(elozo, kimenet, xtabla.HivEntitasID, xoh.Nap, xoh.Ora);
								}
							}

							if (NincsKotelezoOrahely(kimenet))
							{
								kimenet.AddLog("Generálás véget ért!");
								kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
								kimenet.Kesz = true;
								break;
							}

							// Each required slot still open in a class table raises
							// StatuszPrioritas by 1000 at the same day and period of that class's
							// table in manualis, in every rotation. Single throws if manualis
							// lacks that table, which ends in code 10101.
							foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly))
							{

								if (xtabla.OraHelyek.Any(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
								{
									foreach (OraHely xoh in xtabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
									{
										foreach (OraHely xohp in manualis.OrarendiTablak.Single(x => x.HivID == xtabla.HivID && x.EntitasTipus == (int)OrarendTipusEnum.Osztaly).OraHelyek.Where(x => xoh.Nap == x.Nap && xoh.Ora == x.Ora))
										{
											xohp.StatuszPrioritas += 1000;
										}
									}
								}
							}

							// The run restarts from manualis with the raised slot weights.
							// manualis2 is reset to it and the retry counter cleared.
							kimenet = new Generator(manualis);

							manualis2 = new Generator(kimenet);

							loepteto = 0;

							Futtatasszam++;

							continue;
						}
					}

					// Slot availability and priorities are recomputed on every pass before a
					// lesson is picked, since the previous placement changed them.
					kimenet = TanoraOrahelyFrissites(kimenet);
					kimenet = PrioritasSzamolo(kimenet);
					PrioritasTabla = TablaPrioritasSzamolo(PrioritasTabla, kimenet);
				}
				catch
				{
					kimenet = bemenet;
					kimenet.SzabalyList = kimenet.SzabalyList.Select(x => x).ToList();
					kimenet.SzabalyList.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10101");
					return kimenet;
				}

				OrarendiTabla tabla = new Classes.OrarendiTabla();

				Tanora tanora = new Tanora();

				try
				{
					// FirstOrDefault gives null when there are no lesson tables. The lookup below
					// then throws and ends in the generic failure without a code.
					tabla = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora).OrderByDescending(x => x.Prioritas).FirstOrDefault();

					// Single needs exactly one lesson with that ID. None or several throw into the
					// catch below.
					tanora = kimenet.Tanorak
					   .Where(x => x.HivID == tabla.HivEntitasID)
					   .Single();

					// Right after a restore from manualis2, this skips retaking the checkpoint, so
					// loepteto is not reset to 0 and the count of retries from that checkpoint
					// survives.
					if (firstManualPass)
					{
						firstManualPass = false;
					}
					else
					{
						// A pick below 50000 retakes manualis2 from the current state and clears
						// loepteto. Higher picks leave the older checkpoint in place.
						if (tabla.Prioritas < 50000)
						{
							manualis2 = new Generator(kimenet);
							loepteto = 0;
						}
					}

					if (maxOraszam != eddigi)
					{
						// Trace: remaining hours of 40 on one pass set E to 40 and the count to 0.
						// Four more passes still at 40 raise the count to 4, which is above 3 and
						// triggers the restart on that fifth pass.
						if (BefejezhetetlenFutasE != oraszamOsszesen)
						{
							BefejezhetetlenFutasE = oraszamOsszesen;
							BefejezhetetlenFutasDarab = 0;
						}
						else
						{
							BefejezhetetlenFutasDarab++;
							if (BefejezhetetlenFutasDarab > 3)
							{
								if (kimenet.MinimumReadyStatus <= eddigi2)
								{
									kimenet.AddLog("Generálás véget ért!");
									kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
									kimenet.Kesz = true;
									break;
								}
								// The restart raises every room table by 500000 and every lesson
								// table by 1000 in elozo itself, so these raises add up over
								// restarts. A table missing from elozo gives a null reference and
								// the generic failure below.
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem))
								{
									elozo.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 500000;
								}
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
								{
									elozo.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 1000;
								}
								Futtatasszam++;
								// All three snapshots restart from elozo. Setting eddigi to
								// maxOraszam turns the stall check off from here on.
								kimenet = new Generator(elozo);
								manualis = new Generator(elozo);
								manualis2 = new Generator(elozo);
								eddigi = maxOraszam;
								continue;
							}
						}
					}
				}
				catch
				{
					// Errors while picking or during the stall restart return the input with a
					// message that carries no code.
					kimenet = bemenet;
					kimenet.SzabalyList = kimenet.SzabalyList.Select(x => x).ToList();
					kimenet.SzabalyList.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani.");
					return kimenet;
				}

				try
				{
					// Csoportok holds only active groups, so a lesson whose group is inactive or
					// missing makes Single throw, which ends in code 10103.
					Csoport csoport = tanora.HivCsoportID > 0 ? kimenet.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single() : null;

					if (tanora.Oraszam > 1 && tanora.DuplaOraszam > 0)
					{
						List<Tuple<int, int, int>> hova = null;

						var NapId = 0;
						var OraId = 0;
						var HetirendId = 0;
						var Terem = 0;

						try
						{
							// Each new try passes the list of slots tried so far. The loop stops
							// at the first slot for which TeremSearch finds a room, and any
							// exception from either call goes to the catch below.
							hova = new List<Tuple<int, int, int>>() { GetNapOraHetirendEgyDupla(kimenet, tanora, PrioritasTabla, null) };
							NapId = hova.Last().Item1;
							OraId = hova.Last().Item2;
							HetirendId = hova.Last().Item3;
							Terem = TeremSearch(kimenet, tanora, HetirendId, NapId, OraId);
							while (Terem == 0)
							{
								hova.Add(GetNapOraHetirendEgyDupla(kimenet, tanora, PrioritasTabla, hova));
								NapId = hova.Last().Item1;
								OraId = hova.Last().Item2;
								HetirendId = hova.Last().Item3;
								Terem = TeremSearch(kimenet, tanora, HetirendId, NapId, OraId);
							}
						}
						catch
						{
							// When enough is placed, a failed search ends the run as partial.
							// Convert.ToInt32 rounds the percentage, so 72.4 becomes 72.
							if (kimenet.MinimumReadyStatus <= eddigi2)
							{
								kimenet.AddLog("Generálás véget ért!");
								kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
								kimenet.FinishedPartially = true;
								kimenet.FinishedPercentage = Convert.ToInt32(eddigi2);
								kimenet.Kesz = true;
								break;
							}
							// While loepteto is below 3, class tables in manualis2 and lesson
							// tables in manualis each gain 10000. The run then resumes from
							// manualis2, so only the class raise takes effect now.
							if (loepteto < 3)
							{
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly))
								{
									manualis2.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 10000;
								}
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
								{
									manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 10000;
								}
								kimenet = new Generator(manualis2);
								loepteto++;
								firstManualPass = true;
							}
							else
							{
								// Once loepteto has reached 3, group tables in manualis gain 10000
								// and the run restarts from manualis with a new manualis2 and a
								// cleared counter. Lesson raises stored earlier in manualis take
								// effect here.
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport))
								{
									manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 10000;
								}
								kimenet = new Generator(manualis);
								manualis2 = new Generator(kimenet);
								loepteto = 0;
							}
							// korabbiOraszam keeps the lowest remaining total seen at a failure.
							if (oraszamOsszesen < korabbiOraszam)
								korabbiOraszam = oraszamOsszesen;
							Futtatasszam++;
							continue;
						}

						// The first half goes into OraId. The second half goes into OraId + 1 only
						// when OraId is not the last period, and DuplaOraszam drops only then. A
						// double that starts in the last period is therefore recorded as one
						// period and stays owed.
						kimenet = TanoraAdatokBetetel(kimenet, tanora.HivID, NapId, OraId, HetirendId, Terem);

						if (OraId < kimenet.Intezmeny.LegutolsoOra)
						{
							kimenet = TanoraAdatokBetetel(kimenet, tanora.HivID, NapId, OraId + 1, HetirendId, Terem);

							tanora.DuplaOraszam--;
						}

						kimenet.AddLog("Tanora: " + tanora.HivID + " / Osztaly: " + tanora.HivOsztalyID + " / Csoport: " + tanora.HivCsoportID + " / Tantargy: " + tanora.HivTantargyID + " / Nap: " + NapId + " / Ora:" + OraId + " és " + (OraId + 1) + " / Hetirend: " + HetirendId + " / TeremId: " + Terem);

						// With a group, sibling groups that share its DisztinktCsopID are filled
						// into the same periods with other teachers and rooms. tanarok and
						// csoportok collect those already used.
						if (tanora.HivCsoportID > 0)
						{
							if (csoport.DisztinktCsopID > 0)
							{
								List<int> tanarok = new List<int>() { tanora.HivPedagogusID };
								List<int> termek = new List<int>() { Terem };
								List<int> csoportok = new List<int>() { csoport.HivID };
								int csoportdb = 0;
								while (true)
								{
									List<Csoport> lehetsegescsoportok;
									// Availability and priorities are refreshed each round because
									// the previous round's placement changed them.
									kimenet = TanoraOrahelyFrissites(kimenet);
									kimenet = PrioritasSzamolo(kimenet);
									PrioritasTabla = TablaPrioritasSzamolo(PrioritasTabla, kimenet);
									// Candidates are active groups with the same nonzero
									// DisztinktCsopID that are not yet used. The first group is in
									// csoportok from the start, so it never appears here.
									lehetsegescsoportok = kimenet.Csoportok.Where(x => x.Aktiv && csoportok.All(y => y != x.HivID) && x.DisztinktCsopID > 0 && x.DisztinktCsopID == csoport.DisztinktCsopID).ToList();

									if (lehetsegescsoportok.Count() == 0)
									{
										break;
									}

									// csoportdb holds the previous round's candidate count, which
									// shrinks only when a sibling was placed. Example: 3
									// candidates with one placed leave 2 the next round; a round
									// that places nothing leaves 2 again, and the loop stops.
									if (csoportdb == lehetsegescsoportok.Count())
									{
										break;
									}

									csoportdb = lehetsegescsoportok.Count();

									try
									{
										// First throws when no sibling lesson qualifies; one whose
										// teacher or room is taken in these periods does not. The
										// empty catch ignores that, and the count check then ends
										// the loop.
										Tanora distincttanora = kimenet.Tanorak.Where(x => x.HivCsoportID > 0 && lehetsegescsoportok.Any(y => y.HivID == x.HivCsoportID) && !tanarok.Contains(x.HivPedagogusID) && !csoportok.Contains(x.HivCsoportID) && DisztinktTanoraSzabad(kimenet, x, NapId, OraId, Math.Min(OraId + 1, kimenet.Intezmeny.LegutolsoOra), HetirendId)).OrderByDescending(x => kimenet.OrarendiTablak.Single(y => (y.EntitasTipus == (int)OrarendTipusEnum.Tanora || y.EntitasTipus == (int)OrarendTipusEnum.Ures) && y.HivEntitasID == x.HivID).Prioritas).First();
										// The room is looked up again for the chosen sibling at
										// OraId. A result of 0 leaves the lists as they are, and
										// the next round's equal count ends the loop.
										Terem = TeremSearch(kimenet, distincttanora, HetirendId, NapId, OraId);
										if (Terem > 0)
										{
											termek.Add(Terem);
											csoportok.Add(distincttanora.HivCsoportID);
											tanarok.Add(distincttanora.HivPedagogusID);

											kimenet = TanoraAdatokBetetel(kimenet, distincttanora.HivID, NapId, OraId, HetirendId, Terem);

											// The sibling's second period follows the same
											// last-period rule as the main lesson.
											if (OraId < kimenet.Intezmeny.LegutolsoOra)
											{
												kimenet = TanoraAdatokBetetel(kimenet, distincttanora.HivID, NapId, OraId + 1, HetirendId, Terem);

												distincttanora.DuplaOraszam--;
											}

											kimenet.AddLog("Tanóra: " + kimenet.TanoraNeve(distincttanora.HivID, NapId, OraId, HetirendId, OrarendTipusEnum.Tanora) + " / Nap: " + NapId + " / Ora:" + OraId + " / Hetirend: " + HetirendId + " / TeremId: " + Terem);
										}
									}
									catch
									{

									}
								}
							}
						}
					}
					else if (tanora.Oraszam >= 1)
					{
						// Reached for lessons of at least one hour that owe no double, including
						// any lesson at exactly one hour. The search and retry steps work as in
						// the double branch, but for one period.
						List<Tuple<int, int, int>> hova = null;

						var NapId = 0;
						var OraId = 0;
						var HetirendId = 0;
						var Terem = 0;

						try
						{
							hova = new List<Tuple<int, int, int>>() { GetNapOraHetirendEgy(kimenet, tanora, PrioritasTabla, null) };
							NapId = hova.Last().Item1;
							OraId = hova.Last().Item2;
							HetirendId = hova.Last().Item3;
							Terem = TeremSearch(kimenet, tanora, HetirendId,NapId, OraId);
							while (Terem == 0)
							{
								hova.Add(GetNapOraHetirendEgy(kimenet, tanora, PrioritasTabla, hova));
								NapId = hova.Last().Item1;
								OraId = hova.Last().Item2;
								HetirendId = hova.Last().Item3;
								Terem = TeremSearch(kimenet, tanora, HetirendId, NapId, OraId);
							}
						}
						catch
						{
							if (kimenet.MinimumReadyStatus <= eddigi2)
							{
								kimenet.AddLog("Generálás véget ért!");
								kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
								kimenet.FinishedPartially = true;
								kimenet.FinishedPercentage = Convert.ToInt32(eddigi2);
								kimenet.Kesz = true;
								break;
							}
							// On each try while loepteto is below 3, room tables in manualis2 and
							// lesson tables in manualis gain 100000, ten times the double branch's
							// step. After that, group tables in manualis gain 100000 and the run
							// restarts from manualis.
							if (loepteto < 3)
							{
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem))
								{
									manualis2.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
								}
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
								{
									manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
								}
								kimenet = new Generator(manualis2);
								loepteto++;
								firstManualPass = true;
							}
							else
							{
								foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport))
								{
									manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
								}
								kimenet = new Generator(manualis);
								manualis2 = new Generator(kimenet);
								loepteto = 0;
							}
							if (oraszamOsszesen < korabbiOraszam)
								korabbiOraszam = oraszamOsszesen;
							Futtatasszam++;
							continue;
						}

						// Only one period is recorded, and the sibling search below checks freedom
						// for OraId alone.
						kimenet = TanoraAdatokBetetel(kimenet, tanora.HivID, NapId, OraId, HetirendId, Terem);

						kimenet.AddLog("Tanóra: " + kimenet.TanoraNeve(tanora.HivID, NapId, OraId, HetirendId, OrarendTipusEnum.Tanora) + " / Nap: " + NapId + " / Ora:" + OraId + " / Hetirend: " + HetirendId + " / TeremId: " + Terem);

						if (tanora.HivCsoportID > 0)
						{
							if (csoport.DisztinktCsopID > 0)
							{
								List<int> tanarok = new List<int>() { tanora.HivPedagogusID };
								List<int> termek = new List<int>() { Terem };
								List<int> csoportok = new List<int>() { csoport.HivID };
								int csoportdb = 0;
								while (true)
								{
									List<Csoport> lehetsegescsoportok;
									kimenet = TanoraOrahelyFrissites(kimenet);
									kimenet = PrioritasSzamolo(kimenet);
									PrioritasTabla = TablaPrioritasSzamolo(PrioritasTabla, kimenet);
									lehetsegescsoportok = kimenet.Csoportok.Where(x => x.Aktiv && csoportok.All(y => y != x.HivID) && x.DisztinktCsopID > 0 && x.DisztinktCsopID == csoport.DisztinktCsopID).ToList();

									if (lehetsegescsoportok.Count() == 0)
									{
										break;
									}

									if (csoportdb == lehetsegescsoportok.Count())
									{
										break;
									}

									csoportdb = lehetsegescsoportok.Count();

									try
									{
										Tanora distincttanora = kimenet.Tanorak.Where(x => x.HivCsoportID > 0 && lehetsegescsoportok.Any(y => y.HivID == x.HivCsoportID) && !tanarok.Contains(x.HivPedagogusID) && !csoportok.Contains(x.HivCsoportID) && DisztinktTanoraSzabad(kimenet, x, NapId, OraId, OraId, HetirendId)).OrderByDescending(x => kimenet.OrarendiTablak.Single(y => (y.EntitasTipus == (int)OrarendTipusEnum.Tanora || y.EntitasTipus == (int)OrarendTipusEnum.Ures) && y.HivEntitasID == x.HivID).Prioritas).First();
										Terem = TeremSearch(kimenet, distincttanora, HetirendId, NapId, OraId);
										if (Terem > 0)
										{
											termek.Add(Terem);
											csoportok.Add(distincttanora.HivCsoportID);
											tanarok.Add(distincttanora.HivPedagogusID);

											kimenet = TanoraAdatokBetetel(kimenet, distincttanora.HivID, NapId, OraId, HetirendId, Terem);

											kimenet.AddLog("Tanóra: " + kimenet.TanoraNeve(distincttanora.HivID, NapId, OraId, HetirendId, OrarendTipusEnum.Tanora) + " / Nap: " + NapId + " / Ora:" + OraId + " / Hetirend: " + HetirendId + " / TeremId: " + Terem);
										}
									}
									catch
									{

									}
								}
								// After a distinct-group fill, all lesson tables gain 100 and all
								// groups lose 50 on the live state, so later picks lean toward
								// those lessons.
								foreach (var elsodleges in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
								{
									elsodleges.ExtraPrioritas += 100;
								}
								foreach (var kovetkezo in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport))
								{
									kovetkezo.ExtraPrioritas -= 50;
								}
							}
						}
					}
					else
					{
						// Fractional branch, for a picked lesson under one weekly hour. osszeShiot
						// is how many rotation parts are placed in this pass: 1, unless the
						// rotation count and Oraszam match a case below.
						int osszeShiot = 1;

						switch (kimenet.Hetirendek.Count())
						{
							case 3:
								break;
							case 4:
								// Oraszam is compared exactly to these literals, so 2.0 / 3
								// matches neither 0.66 nor 0.67 and gives one part. Example: with
								// five rotations, 0.75 places three parts in one pass.
								if (tanora.Oraszam == 0.66 || tanora.Oraszam == 0.67)
									osszeShiot = 2;
								break;
							case 5:
								if (tanora.Oraszam == 0.50)
									osszeShiot = 2;
								if (tanora.Oraszam == 0.75)
									osszeShiot = 3;
								break;
							default:
								break;
						}

						// Each part searches its own slot. A failed part stops the loop and leaves
						// earlier parts placed.
						for (int resz = 0; resz < osszeShiot; resz++)
						{
							List<Tuple<int, int, int>> hova = null;

							var NapId = 0;
							var OraId = 0;
							var HetirendId = 0;
							var Terem = 0;

							try
							{
								// The first guess and the retries use GetNapOraHetirend, the retries
								// skipping the slots already tried.
								hova = new List<Tuple<int, int, int>>() { GetNapOraHetirend(kimenet, tanora, PrioritasTabla, null) };
								NapId = hova.Last().Item1;
								OraId = hova.Last().Item2;
								HetirendId = hova.Last().Item3;
								Terem = TeremSearch(kimenet, tanora, HetirendId, NapId, OraId);
								while (Terem == 0)
								{
									hova.Add(GetNapOraHetirend(kimenet, tanora, PrioritasTabla, hova));
									NapId = hova.Last().Item1;
									OraId = hova.Last().Item2;
									HetirendId = hova.Last().Item3;
									Terem = TeremSearch(kimenet, tanora, HetirendId, NapId, OraId);
								}
							}
							catch
							{
								if (kimenet.MinimumReadyStatus <= eddigi2)
								{
									kimenet.AddLog("Generálás véget ért!");
									kimenet.AddLog("Futások száma: " + Futtatasszam.ToString());
									kimenet.FinishedPartially = true;
									kimenet.FinishedPercentage = Convert.ToInt32(eddigi2);
									kimenet.Kesz = true;
									// Inside the resz loop, break leaves only that loop; the check
									// after it ends the generation loop too.
									break;
								}
								// Retry raises match the single-period branch: 100000 on room
								// tables in manualis2 and on lesson tables in manualis, or on
								// group tables in manualis once loepteto has reached 3.
								if (loepteto < 3)
								{
									foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem))
									{
										manualis2.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
									}
									foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
									{
										manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
									}
									kimenet = new Generator(manualis2);
									loepteto++;
									firstManualPass = true;
								}
								else
								{
									foreach (OrarendiTabla xtabla in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport))
									{
										manualis.OrarendiTablak.Where(x => x.HivID == xtabla.HivID).FirstOrDefault().ExtraPrioritas += 100000;
									}
									kimenet = new Generator(manualis);
									manualis2 = new Generator(kimenet);
									loepteto = 0;
								}
								if (oraszamOsszesen < korabbiOraszam)
									korabbiOraszam = oraszamOsszesen;
								Futtatasszam++;
								// Ends the part loop after the restore. The Kesz check after the
								// loop decides whether the generation loop ends.
								break;
							}

							kimenet = TanoraAdatokBetetel(kimenet, tanora.HivID, NapId, OraId, HetirendId, Terem);

							kimenet.AddLog("Tanóra: " + kimenet.TanoraNeve(tanora.HivID, NapId, OraId, HetirendId, OrarendTipusEnum.Tanora) + " / Nap: " + NapId + " / Ora:" + OraId + " / Hetirend: " + HetirendId + " / TeremId: " + Terem);

							// Every other fractional lesson is put into the same day and period, in
							// a rotation not yet taken there that is still free in that lesson's own
							// table and has a free room; a lesson with no such rotation or room is
							// left for later.
							List<int> foglalt = new List<int> { HetirendId };
							// Candidates are lessons whose Oraszam is positive and not whole, such
							// as 0.5 or 1.5, and the picked lesson is among them.
							foreach (Tanora masiktanora in kimenet.Tanorak.Where(x => x.Oraszam % 1 != 0 && x.Oraszam > 0))
							{
								// Single needs exactly one lesson-type table per candidate, or the
								// run ends in code 10103. The slot must be in a numbered rotation,
								// not 0, and be either possible or required.
								OraHely szabad = kimenet.OrarendiTablak.Single(y => y.EntitasTipus == (int)OrarendTipusEnum.Tanora && y.HivEntitasID == masiktanora.HivID).OraHelyek.FirstOrDefault(x => x.Nap == NapId && x.Ora == OraId && x.Hetirend != 0 && !foglalt.Contains(x.Hetirend) && (x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra));
								if (szabad == null)
									continue;
								var hetir = szabad.Hetirend;
								Terem = TeremSearch(kimenet, masiktanora, hetir, NapId, OraId);
								if (Terem == 0)
									continue;
								// The rotation is marked as taken before placing, so no two
								// lessons placed in this pass share a rotation at this day and
								// period.
								foglalt.Add(hetir);

								kimenet = TanoraAdatokBetetel(kimenet, masiktanora.HivID, NapId, OraId, hetir, Terem);

								kimenet.AddLog("Tanóra: " + kimenet.TanoraNeve(masiktanora.HivID, NapId, OraId, hetir, OrarendTipusEnum.Tanora) + " / Nap: " + NapId + " / Ora:" + OraId + " / Hetirend: " + hetir + " / TeremId: " + Terem);
							}
						}
						// True after the partial finish in the catch above; the generation loop
						// then ends here as well.
						if (kimenet.Kesz)
							break;
					}
				}
				catch
				{
					// Any other exception during placement returns the input with code 10103. This
					// excludes the sibling lookups, whose errors are swallowed above.
					kimenet = bemenet;
					kimenet.SzabalyList = kimenet.SzabalyList.Select(x => x).ToList();
					kimenet.SzabalyList.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10103");
					return kimenet;
				}
			}

			// Reached only through a break, with kimenet carrying Kesz and the finish values set
			// just before it.
			return kimenet;
		}
	}
}
