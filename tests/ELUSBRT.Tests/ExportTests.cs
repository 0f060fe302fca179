using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TrayTests
{
    /// <summary>
    /// Export Data to Excel: the chart data of the current session and of a saved file.
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public void CurrentDataGivesAChartRowPerDataRowInTheChosenUnit()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.Graph.IsCelcius = false;
                app.PlugAndLog("25.0,50");
                File.AppendAllText(app.DeviceFile, "30.0,60\n");
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Any(r => r.Contains(",30.0,")));
                app.Call("currentDataToExcel_Click", null, EventArgs.Empty);

                string[] rows = ProgramHarness.DataRows(ProgramHarness.SessionFile);
                string[] chart = File.ReadAllLines(ProgramHarness.SessionFile + "_chart.csv");
                Assert.Equal("Time,Temperature(F),Humidity(%rh),Dew point(F)", chart[0]);
                Assert.Equal(rows.Select(r => r.Split(',')[1]), chart.Skip(1).Select(c => c.Split(',')[0]));
                Assert.Equal(rows[0].Split(',')[1] + ",77.0,50,57.0", chart[1]);
            }
        }

        [Fact]
        public void SavedDataExportsADataFileAndRefusesAnyOther()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                Directory.CreateDirectory(ProgramHarness.Documents);
                string saved = Path.Combine(ProgramHarness.Documents, "saved.txt");
                File.WriteAllText(saved, "[MetaData]\n\n\n\n\n\n\n\n\n[/End MetaData]\n\nTemperature\\Humidity Graph,Time,Celsius(°C),High Alarm,Low Alarm,Humidity(%rh),High Alarm rh,Low Alarm rh,dew point(°C),High Alarm dew,Low Alarm dew\n"
                    + "1,12/01/2026 10:00:00,20.0,,,40,,,006.0,,\n2,12/01/2026 10:00:05,21.0,,,41,,,007.1,,\n");
                string other = Path.Combine(ProgramHarness.Documents, "notes.txt");
                File.WriteAllText(other, "1,12/01/2026 10:00:00,20.0,,,40,,,006.0,,\n");

                app.Post("savedDataToExcel_Click");
                Form dialog = app.WaitForForm("Open");
                Assert.Equal("EL-USB-RT", app.Ui(() => ProgramHarness.AllControls(dialog).First(c => c.GetType().Name == "DirComboBox").Text));
                app.ChooseFile("Open", saved);
                ProgramHarness.WaitFor(() => File.Exists(saved + "_chart.csv"));
                Assert.Equal(new[] { "Time,Temperature(C),Humidity(%rh),Dew point(C)", "12/01/2026 10:00:00,20.0,40,6.0", "12/01/2026 10:00:05,21.0,41,7.1" },
                    File.ReadAllLines(saved + "_chart.csv"));

                app.Post("savedDataToExcel_Click");
                app.ChooseFile("Open", other);
                app.Click(app.WaitForForm("TempElertUSB"), "OK");
                ProgramHarness.WaitFor(() => !app.IsFormOpen("TempElertUSB"));
                Assert.False(File.Exists(other + "_chart.csv"));
            }
        }
    }
}
