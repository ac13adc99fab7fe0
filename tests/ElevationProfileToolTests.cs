/*
 * Tests ElevationProfileTool on a 3 by 2 ASCII grid and on shapefile lines written to a temporary
 * folder, then read back through Raster.Open and FeatureSet.Open as in the example program. They
 * cover a full Execute under two cultures, failure without inputs, profiling of only the first
 * feature, and the CSV writer's separator.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using MapWindow.Data;
using Xunit;
using Nts = NetTopologySuite;

namespace SkiingTools.Tests
{
    public class ElevationProfileToolTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // 10 m cells from (0, 0): the top row holds 1 2 3, the bottom row 4 5 6.
        private IRaster OpenDem()
        {
            string fileName = Path.Combine(_folder, "dem.asc");
            File.WriteAllText(fileName, "ncols 3\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 10\n1 2 3\n4 5 6\n");
            return Raster.Open(fileName);
        }

        // Each line is given as x0, y0, x1, y1, ...
        private IFeatureSet OpenLines(params double[][] lines)
        {
            string fileName = Path.Combine(_folder, "lines.shp");
            Nts.IO.Esri.Shapefile.WriteAllFeatures(lines.Select(xy => new Nts.Features.Feature(
                new Nts.Geometries.LineString(Enumerable.Range(0, xy.Length / 2)
                    .Select(i => new Nts.Geometries.Coordinate(xy[2 * i], xy[2 * i + 1])).ToArray()),
                new Nts.Features.AttributesTable { { "id", 1 } })), fileName);
            return FeatureSet.Open(fileName);
        }

        private ElevationProfileTool InitializeTool(string csvFileName)
        {
            ElevationProfileTool tool = new ElevationProfileTool();
            tool.Initialize();
            tool.InputParameters[0].Value = OpenDem();
            tool.OutputParameters[0].Value = csvFileName;
            return tool;
        }

        private static void AssertRow(string line, double distance, double elevation)
        {
            string[] values = line.Split(',');
            // Sampled distances are fractions, so they are compared to 9 decimal places;
            // elevations are cell values and must match exactly.
            Assert.Equal(distance, double.Parse(values[0], CultureInfo.InvariantCulture), 9);
            Assert.Equal(elevation, double.Parse(values[1], CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void ExecuteWritesTheProfileOfTheLine(string culture)
        {
            // de-DE writes decimals with a comma, so the two-field check below shows that the CSV
            // does not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            string csvFileName = Path.Combine(_folder, "profile.csv");
            ElevationProfileTool tool = InitializeTool(csvFileName);
            // The path runs east from (5, 15) to (25, 15), then south to (25, 5): 30 units, from
            // the cell valued 1 to the cell valued 6.
            tool.InputParameters[1].Value = OpenLines(new double[] { 5, 15, 25, 15, 25, 5 });

            Assert.True(tool.Execute(null));
            string[] lines = File.ReadAllLines(csvFileName);
            Assert.Equal("distance,elevation", lines[0]);
            // A header, then 100 rows for the first segment and 99 for the second; lines[100] ends
            // the first segment at distance 20 over cell 3.
            Assert.Equal(1 + 100 + 99, lines.Length);
            Assert.All(lines, line => Assert.Equal(2, line.Split(',').Length));
            AssertRow(lines[1], 0, 1);
            AssertRow(lines[100], 20, 3);
            AssertRow(lines[199], 30, 6);
        }

        [Fact]
        public void ExecuteWithAnEmptyInputFailsAndWritesNoFile()
        {
            string csvFileName = Path.Combine(_folder, "profile.csv");
            ElevationProfileTool tool = InitializeTool(csvFileName);

            Assert.False(tool.Execute(null));
            tool.OutputParameters[0].Value = null;
            Assert.False(tool.Execute(null));
            Assert.False(File.Exists(csvFileName));
        }

        [Fact]
        public void CalculateElevationProfileProfilesOnlyTheFirstLine()
        {
            // The first line, (5, 5) to (25, 5), gives 100 rows on its own, ending over cell 6
            // (row 1, col 2).
            IFeatureSet lines = OpenLines(new double[] { 5, 5, 25, 5 }, new double[] { 5, 15, 25, 15, 25, 5 });

            DataTable table = ElevationProfileTool.CalculateElevationProfile(lines, OpenDem());
            Assert.Equal(100, table.Rows.Count);
            // The cell must be the string 6, because the comparison is with text.
            Assert.Equal("6", table.Rows[99][1]);
        }

        [Fact]
        public void DataTable2CSVJoinsByTheSeparator()
        {
            DataTable table = new DataTable();
            table.Columns.Add("distance");
            table.Columns.Add("elevation");
            table.Rows.Add("0", "1");
            table.Rows.Add("2.5", "3");
            string fileName = Path.Combine(_folder, "table.csv");

            // The separator also joins the header, and cell text is copied unchanged, so 2.5 keeps
            // its point.
            ElevationProfileTool.DataTable2CSV(table, fileName, ";");
            Assert.Equal(new[] { "distance;elevation", "0;1", "2.5;3" }, File.ReadAllLines(fileName));
        }
    }
}
