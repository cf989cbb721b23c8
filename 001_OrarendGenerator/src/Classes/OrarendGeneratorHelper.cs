  /*
   * Runs the fast-forward placement loop for timetable generation. Each pass refreshes slot data,
   * picks the Tanora-type OrarendiTabla with the highest Prioritas, and passes it with its Tanora
   * to a handler chosen by that value. FF99 through FF59 write placements through
   * TanoraAdatokBetetel, taking a tipus from TeremSearch, sometimes checked with TeremGood. Most
   * of them mark the used OraHely slots VeglegesOra. Several also place, in the same periods, the
   * Tanorak of the other Csoport entries that share the picked Csoport's DisztinktCsopID. The
   * Generator is threaded through every call and reassigned from each return, while OraHely
   * statuses and DuplaOraszam counters are changed in place on the shared objects.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.CompilerServices;
  
  using OrarendGenerator.Enums;
  using OrarendGenerator.Classes;

  namespace OrarendGenerator.Classes
  {
      public partial class OrarendGeneratorHelper  : IDisposable
      {
        #region FastForward
        /// <summary>
        /// Loops until no Tanora-type table is left or the highest remaining Prioritas is 0,
        /// dispatching one handler per pass; kor counts the passes.
        /// </summary>
        private Generator FastForward(Generator Model)
        {
            int kor = 0;
            while (true)
            {
                // The refresh and tiering calls run at the top of every pass, before the emptiness
                // check, so each pick sees the state left by the previous handler.
                Model = TanoraOrahelyFrissites(Model);
                Model = FastForwardTiering(Model);

                // Stops the loop when no table of the Tanora entity type remains; the First() on
                // the next line would otherwise throw on an empty sequence.
                if (Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora).Count() == 0)
                    break;

                // The highest Prioritas wins: with tables at 59, 99 and 0 the 99 table is taken.
                // OrderByDescending is stable, so ties go to whichever comes first in
                // OrarendiTablak.
                OrarendiTabla tabla = Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora).OrderByDescending(x => x.Prioritas).First();

                // With the top value at 0, every remaining table is at 0 or below, so nothing
                // further is dispatched.
                if (tabla.Prioritas == 0)
                    break; 

                // Single() requires exactly one Tanora with the table's HivEntitasID and throws
                // otherwise.
                Tanora tanora = Model.Tanorak.Where(x => x.HivID == tabla.HivEntitasID).Single();

                // Each listed Prioritas maps to one handler; a value with no branch, such as 50,
                // runs no handler and the loop goes round again.
                if (tabla.Prioritas == 99)
                    Model = FF99(Model, tabla, tanora);

                if (tabla.Prioritas == 98)
                    Model = FF98(Model, tabla, tanora);

                // Prioritas 90 is sent to FF89 as well, so 90 and 89 get the same handling.
                if (tabla.Prioritas == 90)
                    Model = FF89(Model, tabla, tanora);

                if (tabla.Prioritas == 89)
                    Model = FF89(Model, tabla, tanora);

                if (tabla.Prioritas == 88)
                    Model = FF88(Model, tabla, tanora);

                if (tabla.Prioritas == 79)
                    Model = FF79(Model, tabla, tanora);

                if (tabla.Prioritas == 78)
                    Model = FF78(Model, tabla, tanora);

                // Likewise, Prioritas 70 is handled by FF69.
                if (tabla.Prioritas == 70)
                    Model = FF69(Model, tabla, tanora);

                if (tabla.Prioritas == 69)
                    Model = FF69(Model, tabla, tanora);

                if (tabla.Prioritas == 68)
                    Model = FF68(Model, tabla, tanora);

                if (tabla.Prioritas == 59)
                    Model = FF59(Model, tabla, tanora);

                if (tabla.Prioritas == 40)
                    Model = FF40(Model, tabla, tanora);

                if (tabla.Prioritas == 30)
                    Model = FF30(Model, tabla, tanora);

                if (tabla.Prioritas == 20)
                    Model = FF20(Model, tabla, tanora);

                kor++;
            }

            return Model;
        }

        /// <summary>
        /// Places a whole set of parallel Tanorak at once, and only if every candidate slot of the
        /// picked table passes MindenTablabanJo for all of the set's tables.
        /// </summary>
        private Generator FF99(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            // Single() demands exactly one Csoport with the Tanora's HivCsoportID.
            int dcsid = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single().DisztinktCsopID;            
            // Collects every Tanora with the same Oraszam whose Csoport carries the same
            // DisztinktCsopID, the picked Tanora included. Both queries are lazy and re-run each
            // time they are enumerated.
            IEnumerable<Tanora> tanorak = Model.Tanorak.Where(x => x.Oraszam == tanora.Oraszam && Model.Csoportok.Where(y => y.DisztinktCsopID == dcsid && y.HivID == x.HivCsoportID).Count() == 1);                
            IEnumerable<OrarendiTabla> tablak = Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && tanorak.Where(y => y.HivID == x.HivEntitasID).Count() == 1);

            bool ok = false;
            // ok becomes true as soon as any Hetirend-0 KotelezoOra or LehetsegesOra slot fails
            // MindenTablabanJo; a single failure is enough to skip all placement. tablak.ToList()
            // rebuilds the list for each slot.
            foreach (OraHely oh in tabla.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra))
            {
                if (!MindenTablabanJo(tablak.ToList(), oh.Nap, oh.Ora, oh.Hetirend))
                    ok = true;
            }

            // Placement is all-or-nothing. With no candidate slots at all, ok stays false, but the
            // loop below then has nothing to place.
            if (!ok)
            {
                // The same week-rotation-0 candidate slots that were checked above are filled.
                foreach (OraHely oh in tabla.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra))
                {
                    foreach (Tanora t in tanorak)
                    {
                        // Each Tanora of the set gets its own TeremSearch result at the same Nap
                        // and Ora, so parallel Tanorak can receive different tipus values.
                        int tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                        Model = TanoraAdatokBetetel(Model, t.HivID, oh.Nap, oh.Ora, 0, tipus);
                    }

                    // Only the picked table's slot is marked; the other tables of the set keep
                    // their statuses.
                    oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                }
            }

            return Model;
        }

        /// <summary>
        /// Places the Tanora into every KotelezoOra or LehetsegesOra slot of its table, with no
        /// Hetirend filter and no parallel Csoport handling, and marks each slot VeglegesOra.
        /// </summary>
        private Generator FF98(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            int tipus;
            foreach (OraHely oh in tabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra))
            {
                tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, oh.Nap, oh.Ora, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            }

            return Model;
        }

        /// <summary>
        /// For each Nap from LegelsoNap to LegutolsoNap inclusive, fills the first KotelezoOra slot
        /// and the following Ora as a double period. This is done for the Tanora and for one Tanora
        /// of each other Csoport that shares its DisztinktCsopID. DuplaOraszam is then set to 0,
        /// however many Nap values had a slot.
        /// </summary>
        private Generator FF89(Generator Model, OrarendiTabla tabla, Tanora tanora) 
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                try
                {
                    // First() throws InvalidOperationException on an empty sequence. The catch
                    // turns that into skipping any Nap without a KotelezoOra slot.
                    oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                }
                catch
                {
                    continue;
                }

                int tipus = 0;
                // The loop ends once TeremSearch returns a non-zero tipus, or when TeremGood
                // accepts tipus 0; in that second case the body never runs and 0 is passed on.
                while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                {
                    tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                }

                // The same tipus is used for both periods of the double slot.
                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora + 1, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                // Single() needs exactly one OraHely at the following Ora on that Nap, so a double
                // period that starts at the table's last Ora for the Nap throws here.
                tabla.OraHelyek.Where(x => x.Nap == ii && x.Ora == oh.Ora + 1).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;

                Csoport cs = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

                // The other groups of the picked group's DisztinktCsopID; the picked lesson is
                // already placed.
                foreach (Csoport dcs in Model.Csoportok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.HivID != cs.HivID))
                {                    
                    // Only the first Tanora of each parallel Csoport is used. A Csoport with no
                    // Tanora makes First() throw, and no catch surrounds this call.
                    Tanora t = Model.Tanorak.Where(x => x.HivCsoportID == dcs.HivID).First();
                                               
                    tipus = 0;
                    while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                    {
                        tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                    }

                    Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora, 0, tipus);
                    Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora + 1, 0, tipus);
                }
            }

            tanora.DuplaOraszam = 0;
            
            return Model;
        }

        /// <summary>
        /// The same double-period placement as FF89, but for the picked Tanora alone; parallel
        /// Csoport entries are left untouched.
        /// </summary>
        private Generator FF88(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                try
                {
                    oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                }
                catch
                {
                    continue;
                }

                int tipus = 0;
                while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                {
                    tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                }

                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora + 1, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                tabla.OraHelyek.Where(x => x.Nap == ii && x.Ora == oh.Ora + 1).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            }

            // The counter is cleared after the loop, as in FF89.
            tanora.DuplaOraszam = 0;

            return Model;
        }

        /// <summary>
        /// For each Nap, places a double period while DuplaOraszam is positive and a single period
        /// once it is not, filling the parallel Tanorak the same way. For example, DuplaOraszam 2
        /// with a KotelezoOra slot on five Nap values gives double periods on the first two and
        /// single periods on the other three.
        /// </summary>
        private Generator FF79(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                // The counter is checked anew for each Nap, so the switch to single periods can
                // happen partway through the loop.
                if (tanora.DuplaOraszam > 0)
                {
                    try
                    {
                        oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                    }
                    catch
                    {
                        continue;
                    }

                    int tipus = 0;
                    while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                    {
                        tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                    }

                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora + 1, 0, tipus);
                    // Counts down the remaining double periods. The parallel-group loop below
                    // counts down each parallel lesson's own counter.
                    tanora.DuplaOraszam--;
                    oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                    tabla.OraHelyek.Where(x => x.Nap == ii && x.Ora == oh.Ora + 1).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;

                    Csoport cs = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

                    foreach (Csoport dcs in Model.Csoportok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.HivID != cs.HivID))
                    {
                        Tanora t = Model.Tanorak.Where(x => x.HivCsoportID == dcs.HivID).First();

                        tipus = 0;
                        while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                        {
                            tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                        }

                        Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora, 0, tipus);
                        Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora + 1, 0, tipus);
                        // Each parallel Tanora's counter drops in step with the picked one's.
                        t.DuplaOraszam--;
                    }
                }
                else
                {
                    try
                    {
                        oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                    }
                    catch
                    {
                        continue;
                    }

                    // In the single branch the picked Tanora takes TeremSearch's result directly.
                    // Only the parallel Tanorak go through the TeremGood loop, here checked at Ora
                    // rather than Ora + 1.
                    int tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);

                    oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;

                    Csoport cs = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

                    foreach (Csoport dcs in Model.Csoportok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.HivID != cs.HivID))
                    {
                        Tanora t = Model.Tanorak.Where(x => x.HivCsoportID == dcs.HivID).First();

                        tipus = 0;
                        while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora, tipus))
                        {
                            tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                        }

                        Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora, 0, tipus);
                    }
                }
            }

            return Model;
        }

        /// <summary>
        /// Applies FF79's double-then-single scheme to the picked Tanora alone, with no parallel
        /// Csoport step.
        /// </summary>
        private Generator FF78(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                if (tanora.DuplaOraszam > 0)
                {
                    try
                    {
                        oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                    }
                    catch
                    {
                        continue;
                    }

                    int tipus = 0;
                    while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora + 1, tipus))
                    {
                        tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                    }

                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora + 1, 0, tipus);
                    tanora.DuplaOraszam--;
                    oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                    tabla.OraHelyek.Where(x => x.Nap == ii && x.Ora == oh.Ora + 1).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
                }
                else
                {
                    try
                    {
                        oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                    }
                    catch
                    {
                        continue;
                    }

                    int tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                    Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                }
            }

            return Model;
        }

        /// <summary>
        /// Places one single period per Nap, in the first Hetirend-0 KotelezoOra slot. This covers
        /// the Tanora and the first Tanora of each other Csoport with the same DisztinktCsopID.
        /// </summary>
        private Generator FF69(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                try
                {
                    // A Nap whose only KotelezoOra slots have a non-zero Hetirend makes First()
                    // throw, and that Nap is skipped.
                    oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                }
                catch
                {
                    continue;
                }

                int tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;

                Csoport cs = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

                foreach (Csoport dcs in Model.Csoportok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.HivID != cs.HivID))
                {
                    Tanora t = Model.Tanorak.Where(x => x.HivCsoportID == dcs.HivID).First();

                    tipus = 0;
                    // Parallel Tanorak keep calling TeremSearch until it yields a non-zero tipus,
                    // or until TeremGood accepts 0 at the same Ora.
                    while (tipus == 0 && !TeremGood(Model, 0, ii, oh.Ora, tipus))
                    {
                        tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                    }

                    Model = TanoraAdatokBetetel(Model, t.HivID, ii, oh.Ora, 0, tipus);
                }
            }

            return Model;
        }

        /// <summary>
        /// The same as FF69 but without the parallel Csoport step.
        /// </summary>
        private Generator FF68(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            for (int ii = Model.Intezmeny.LegelsoNap; ii <= Model.Intezmeny.LegutolsoNap; ii++)
            {
                OraHely oh = null;
                try
                {
                    oh = tabla.OraHelyek.Where(x => x.Nap == ii && x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).First();
                }
                catch
                {
                    continue;
                }

                int tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, ii, oh.Ora, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            }

            return Model;
        }

        /// <summary>
        /// Fills LehetsegesOra slots one at a time in table order, whatever their Nap or Hetirend,
        /// for the Tanora and its parallel Tanorak while Oraszam is at least 1.
        /// </summary>
        private Generator FF59(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            // The loop ends either when Oraszam falls below 1 or through the break below once no
            // LehetsegesOra slot is left.
            while (tanora.Oraszam >= 1)
            {
                OraHely oh = null;
                try
                {
                    // Each pass takes the first allowed slot still left. Marking it final below
                    // keeps it from being chosen again; with none left the lesson keeps its hours.
                    oh = tabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).First();
                }
                catch
                {
                    break;
                }

                int tipus = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, oh.Nap, oh.Ora, 0, tipus);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;

                Csoport cs = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();

                foreach (Csoport dcs in Model.Csoportok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.HivID != cs.HivID))
                {
                    Tanora t = Model.Tanorak.Where(x => x.HivCsoportID == dcs.HivID).First();

                    tipus = 0;
                    // Parallel placement uses oh.Nap here, since this method has no Nap loop
                    // variable.
                    while (tipus == 0 && !TeremGood(Model, 0, oh.Nap, oh.Ora, tipus))
                    {
                        tipus = TeremSearch(Model, t, 0, oh.Nap, oh.Ora);
                    }

                    Model = TanoraAdatokBetetel(Model, t.HivID, oh.Nap, oh.Ora, 0, tipus);
                }
            }

            return Model;
        }
        #endregion FastForward
    }
  }  
