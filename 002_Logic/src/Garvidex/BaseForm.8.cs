/*
 * Connects the form's export buttons to files on disk. Each handler asks for a target path with a
 * SaveFileDialog and appends the extension when it is missing. It then has an exporter fill a new
 * ExcelPackage from OG, saves it and reports the result in lblMessage. ExportOrarendek serves four
 * handlers that differ only in their OrarendTipusEnum value. ExportZip_Click bundles several
 * workbooks and the XML of OGRevert into one archive, and OGRevert is also what
 * SaveRevertXML_Click writes and GenerateBack_Click copies back into OG.
 */
using OfficeOpenXml;
using Logic;
using System;
using System.IO;
using System.Windows.Forms;
using OrarendGenerator;
using OrarendGenerator.Enums;
using Ionic.Zip;

namespace Garvidex
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// The tipus value goes unchanged to ExportOrarend.Export, so this one method covers the
        /// group, class, room and teacher timetables.
        /// </summary>
        private void ExportOrarendek(OrarendTipusEnum tipus)
        {
            try
            {
                SaveFileDialog path = new SaveFileDialog
                {
                    Filter = "Excel fájl (.xlsx) |*.xlsx",
                    Title = "Órarend mentése"
                };
                path.ShowDialog();

                // An empty FileName means no file was chosen, for example when the dialog was
                // cancelled, so nothing is written and lblMessage keeps its old text.
                if (path.FileName != "")
                {
                    // Compares the last five characters with ".xlsx", so C:\tmp\orarend becomes
                    // C:\tmp\orarend.xlsx while C:\tmp\orarend.xlsx is kept as is.
                    if (path.FileName.Substring(path.FileName.Length - 5) != ".xlsx")
                        path.FileName += ".xlsx";
                    FileInfo fi = new FileInfo(path.FileName);
                    // The using block disposes the package after SaveAs has run, and also when
                    // SaveAs throws.
                    using (ExcelPackage excel = new ExcelPackage())
                    {
                        // Export fills the package and returns it to save, or null when it fails.
                        ExportOrarend.Export(OG, excel, tipus).SaveAs(fi);
                    }
                    lblMessage.Text = "Sikeres exportálás! ";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                // Every exception from the export or the save lands here, not only one caused by a
                // locked file; the text names just the likely cause.
                lblMessage.Text = "Exportálás sikertelen. A fájl valószínűleg meg van nyitva.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        /// <summary>
        /// Each of these four handlers only chooses the OrarendTipusEnum value it passes to
        /// ExportOrarendek.
        /// </summary>
        private void ExportCsoportok_Click(object sender, EventArgs e)
        {
            ExportOrarendek(OrarendTipusEnum.Csoport);
        }

        private void ExportOsztalyok_Click(object sender, EventArgs e)
        {
            ExportOrarendek(OrarendTipusEnum.Osztaly);
        }

        private void ExportTermek_Click(object sender, EventArgs e)
        {
            ExportOrarendek(OrarendTipusEnum.Terem);
        }

        private void ExportPedagogusok_Click(object sender, EventArgs e)
        {
            ExportOrarendek(OrarendTipusEnum.Pedagogus);
        }

        private void Export_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog path = new SaveFileDialog
                {
                    Filter = "Excel fájl (.xlsx) |*.xlsx",
                    Title = "Órarend mentése"
                };
                path.ShowDialog();

                if (path.FileName != "")
                {
                    if (path.FileName.Substring(path.FileName.Length - 5) != ".xlsx")
                        path.FileName += ".xlsx";
                    FileInfo fi = new FileInfo(path.FileName);
                    // Same flow as ExportOrarendek, except that ExportKretaOrarend.Export takes no
                    // timetable type.
                    using (ExcelPackage excel = new ExcelPackage())
                        ExportKretaOrarend.Export(OG, excel).SaveAs(fi);
                    lblMessage.Text = "Sikeres exportálás! ";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                lblMessage.Text = "Exportálás sikertelen. A fájl valószínűleg meg van nyitva.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        private void ExportZip_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog path = new SaveFileDialog
                {
                    Filter = "Tömörített állomány (.zip) |*.zip",
                    Title = "Adatok mentése"
                };
                path.ShowDialog();

                if (path.FileName != "")
                {
                    // Checks four characters here, because ".zip" is one character shorter than
                    // ".xlsx".
                    if (path.FileName.Substring(path.FileName.Length - 4) != ".zip")
                        path.FileName += ".zip";

                    // The entries stay in the ZipFile until zip.Save, so if any export fails
                    // before that point, no archive is created on disk.
                    using (ZipFile zip = new ZipFile())
                    {
                        FileInfo zipFile = new FileInfo(path.FileName);
                        // Each workbook is built in its own package, turned into bytes with
                        // GetAsByteArray and disposed before the next one starts; the group
                        // timetable type is not among them.
                        ExcelPackage excel = new ExcelPackage();
                        excel = ExportOrarend.Export(OG, excel, OrarendTipusEnum.Osztaly);
                        zip.AddEntry("Osztályok órarendje.xlsx", excel.GetAsByteArray());
                        excel.Dispose();
                        excel = new ExcelPackage();
                        excel = ExportOrarend.Export(OG, excel, OrarendTipusEnum.Pedagogus);
                        zip.AddEntry("Pedagógusok órarendje.xlsx", excel.GetAsByteArray());
                        excel.Dispose();
                        excel = new ExcelPackage();
                        excel = ExportOrarend.Export(OG, excel, OrarendTipusEnum.Terem);
                        zip.AddEntry("Termek órarendje.xlsx", excel.GetAsByteArray());
                        excel.Dispose();
                        excel = new ExcelPackage();
                        excel = ExportKretaOrarend.Export(OG, excel);
                        zip.AddEntry("KrétaExportállomány.xlsx", excel.GetAsByteArray());
                        excel.Dispose();
                        // The fifth entry is not a workbook but the XML text of OGRevert, the same
                        // content SaveRevertXML_Click writes to a separate file.
                        zip.AddEntry("GenerálhatóÁllomany.xml", OGRevert.SaveToXML(true));
                        zip.Save(zipFile.FullName);
                    }

                    lblMessage.Text = "Sikeres exportálás! ";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                // This message says the file is in use rather than open, but the catch still
                // covers every failure in the archive build and save.
                lblMessage.Text = "Exportálás sikertelen. A fájl valószínűleg használatban van.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        private void GenerateBack_Click(object sender, EventArgs e)
        {
            // Restores OGRevert into OG before SetTabGeneralas runs, so that call works with the
            // restored value.
            OG = OGRevert;
            SetTabGeneralas();
        }

        private void SaveRevertXML_Click(object sender, EventArgs e)
        {
            SaveFileDialog path = new SaveFileDialog
            {
                Filter = "XML (.xml) |*.xml",
                Title = "Órarend mentése"
            };
            path.ShowDialog();

            if (path.FileName != "")
            {
                // The extension is appended before OpenFile, which opens the file named by
                // FileName, so the data lands in the name ending in .xml.
                if (path.FileName.Substring(path.FileName.Length - 4) != ".xml")
                    path.FileName += ".xml";
                // This handler has no try block, so an exception from opening or writing the file
                // is not caught here.
                FileStream fs = (FileStream)path.OpenFile();
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(OGRevert.SaveToXML(true));
                // Closing the writer flushes its buffer and also closes fs, so the stream needs no
                // separate close.
                sw.Close();
                lblMessage.Text = "Sikeres mentés!";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
        }

        private void SaveMissingHours_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog path = new SaveFileDialog
                {
                    Filter = "Excel fájl (.xlsx) |*.xlsx",
                    Title = "Tanórák mentése"
                };
                path.ShowDialog();

                if (path.FileName != "")
                {
                    if (path.FileName.Substring(path.FileName.Length - 5) != ".xlsx")
                        path.FileName += ".xlsx";
                    FileInfo fi = new FileInfo(path.FileName);
                    // ExportHianyzoTanorak fills the package, and the extension handling and error
                    // message match the other workbook exports.
                    using (ExcelPackage excel = new ExcelPackage())
                        ExportHianyzoTanorak.Export(OG, excel).SaveAs(fi);
                    lblMessage.Text = "Sikeres exportálás! ";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
                lblMessage.Text = "Exportálás sikertelen. A fájl valószínűleg meg van nyitva.";
                lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, when disposing is true and
            // it was created; base.Dispose runs in every case afterwards.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
