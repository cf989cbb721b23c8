/*
 * Picks a day, lesson and week-rotation slot for a lesson by walking a priority table's slots from
 * highest to lowest priority and matching each against the lesson's own table. Slots the caller
 * lists as already used are skipped. For each slot, status tiers are tried in a fixed order, and
 * the search stops at the first match. If nothing matches it throws. The constructor, Dispose and
 * GetData have empty bodies, so none of them set up or release anything here.
 */
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrarendGenerator.Classes
{
   public partial class OrarendGeneratorHelper : IDisposable
      {
         public OrarendGeneratorHelper()
            {
            }

         /// <summary>
         /// Explicit interface implementation, so it is reachable only through an IDisposable
         /// reference, such as a using block; the body does nothing.
         /// </summary>
         void IDisposable.Dispose()
            {
            }

         /// <summary>
         /// Returns without doing anything.
         /// </summary>
         public void GetData()
            {
            }

         #region Private Methods

         /// <summary>
         /// Returns (day, lesson, week rotation) for the first priority slot that has a matching
         /// slot in the lesson's own table. Example: already holds (2,3,1) and the top slots are
         /// Nap 2 Ora 3, then Nap 1 Ora 4. The first is skipped; if the lesson's table has Nap 1
         /// Ora 4 Hetirend 2 as LehetsegesOra, the result is (1,4,2).
         /// </summary>
         private Tuple<int, int, int> GetNapOraHetirend(Generator kimenet, Tanora tanora, OrarendiTabla tablaPrioritas, List<Tuple<int, int, int>> already = null)
            {
               // These starting values never reach the return, because it is only reached after a
               // match has overwritten all three. First() still throws when no Hetirend has a
               // nonzero Szam.
               int napId = kimenet.Intezmeny.LegelsoNap;
               int oraId = kimenet.Intezmeny.LegelsoOra;
               int hetirendId = kimenet.Hetirendek.Where(x => x.Szam != 0).First().Szam;
               bool length = false;
               // Only slots with Hetirend 0 are walked, in descending OraHelyPrioritas, so the
               // first acceptable slot is the highest-priority one.
               foreach (OraHely oh in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
               {
                  bool isContinue = false;
                  if (already != null)
                  {
                     foreach (Tuple<int, int, int> t in already)
                     {
                        // oh.Hetirend is always 0 in this loop, so the week test always passes,
                        // and any used entry with the same Nap and Ora skips the slot whatever its
                        // Item3.
                        if (oh.Nap == t.Item1 && oh.Ora == t.Item2 && (oh.Hetirend == t.Item3 || oh.Hetirend == 0))
                           isContinue = true;
                     }
                  }

                  if (!isContinue)
                  {
                     // Single() throws unless exactly one table has EntitasTipus 0 and this
                     // lesson's HivID. Only slots with a nonzero Hetirend are searched, so the
                     // returned week value is never 0.
                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).OrderByDescending(x => x.Ora))
                     {
                        // The match is on day and lesson only. If several week variants share
                        // them, the first one in descending-Ora order wins; OrderByDescending is
                        // stable, so ties keep the table's own order.
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     // The inner break leaves only the status loop; this check carries the match
                     // out of the priority loop so later slots cannot replace it.
                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     // The restricted tiers 1 to 5 are tried only after the mandatory and possible
                     // tiers found nothing for this same priority slot, so a higher-priority slot
                     // always beats a better status on a lower one.
                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;

                     foreach (OraHely item in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == tanora.HivID).Single().OraHelyek.Where(x => x.Hetirend != 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5).OrderByDescending(x => x.Ora))
                     {
                        if (oh.Nap == item.Nap && oh.Ora == item.Ora)
                        {
                           napId = item.Nap;
                           oraId = item.Ora;
                           hetirendId = item.Hetirend;
                           length = true;
                           break;
                        }
                     }

                     if (length)
                        break;
                  }
               }

               // Reached with length false only when every priority slot was skipped or had no
               // matching slot in any tier, including when the priority table has no Hetirend 0
               // slots at all.
               if (!length)
                  throw new Exception();

               return Tuple.Create(napId, oraId, hetirendId);
            }
        #endregion Private Methods

        #region Private Nested Types


         /// <summary>
         /// Holds only settable properties with no logic; every value comes from whoever fills it.
         /// </summary>
         private class UtkozoOraszamResponse
            {
               public bool IsDuplaora { get; set; }
               public bool IsLehetAznap { get; set; }
               public int Oraszam { get; set; }
               public int TantargyOraszam { get; set; }
               public int PrioKotelezoOraszam { get; set; }
               public int PrioLehetsegesOraszam { get; set; }
               public IEnumerable<Csoport> Csoportok { get; set; }
               public IEnumerable<Osztaly> Osztalyok { get; set; }
               public IEnumerable<Pedagogus> Pedagogusok { get; set; }
               public IEnumerable<Tanora> Tanorak { get; set; }
               public OrarendiTabla PriorizaltOrarendiTabla { get; set; }
            }
         #endregion Private Nested Types

        /// <summary>
        /// Pairs a lesson with an integer priority.
        /// </summary>
        public class PrioTanora
            {
            public Tanora Tanora { get; set; }
            public int Prio { get; set; }

            public PrioTanora(Tanora tanora, int prio)
               {
               // Stores a Tanora built by the copy constructor from the argument, not the argument
               // reference itself.
               this.Tanora = new Tanora(tanora);
               this.Prio = prio;
               }
            }

        /// <summary>
        /// Holds a day and a lesson number. Note that the constructor takes the day first, while
        /// the properties declare Tanora as the lesson number.
        /// </summary>
        public class CompareTanora
            {
            public int Nap { get; set; }
            public int Tanora { get; set; }

            public CompareTanora(int nap, int tanora)
               {
               this.Tanora = tanora;
               this.Nap = nap;
               }
            }

        public class SwitcherList
            {
            public int Nap { get; set; }
            public int Ora { get; set; }
            public int TanoraId { get; set; }

            /// <summary>
            /// The parameters share the property names, so the this. qualifier is what makes each
            /// assignment target the property and not the parameter.
            /// </summary>
            public SwitcherList(int Nap, int Ora, int TanoraId)
               {
               this.Nap = Nap;
               this.Ora = Ora;
               this.TanoraId = TanoraId;
               }
            }
      }
}
