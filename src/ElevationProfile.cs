/*
 * Samples a DEM raster along the first feature of a line feature set and writes distance/elevation
 * pairs to a CSV file. Initialize must run before the parameterless Execute, because it builds the
 * parameter arrays that Execute reads: input slot 0 is the raster, slot 1 the line set, and output
 * slot 0 the file name. CalculateElevationProfile walks consecutive vertex pairs and calls
 * ExtractElevation for each one, so every segment appends to a single shared DataTable.
 * DataTable2CSV then writes that table. Values are stored as invariant-culture strings, so the CSV
 * always uses dots as decimal separators.
 */
using System;
using System.Data;
using System.Drawing;
using MapWindow.Tools;
using MapWindow.Tools.Param;
using MapWindow.Data;
using MapWindow.Geometries;
using System.IO;
using System.Globalization;

namespace SkiingTools
{
    public class ElevationProfileTool : ITool
    {
        private string _workingPath;
        private Parameter[] _inputParam;
        private Parameter[] _outputParam;

        #region ITool Members

        public System.Version Version
        {
            get { return new System.Version(1, 0, 0, 0); }
        }

        public string Author
        {
            get { return "ToolAuthor"; }
        }

        public string Category
        {
            get { return "Skiing"; }
        }
    
        public string Description
        {
            get { return "Calculate elevation profile from the DEM raster along the first polyline shape in the shapefile"; }
        }

        public bool Execute(MapWindow.Tools.ICancelProgressHandler cancelProgressHandler)
        {
            // The `as` casts give null when a parameter value is missing or of another type, and
            // the overload then returns false.
            IRaster demRaster = _inputParam[0].Value as IRaster;
            IFeatureSet lineFeatureSet = _inputParam[1].Value as IFeatureSet;
            string csvFileName =  _outputParam[0].Value?.ToString();          

            return Execute(demRaster, lineFeatureSet, csvFileName, cancelProgressHandler);
        }

        public bool Execute(IRaster demRaster, IFeatureSet lineFeatureSet, string csvFileName, ICancelProgressHandler cancelProgressHandler)
        {
            // Returns false without writing a file when any input is null; otherwise it returns
            // true, since errors during calculation or writing surface as exceptions.
            if (demRaster == null || lineFeatureSet == null || csvFileName == null)
                return false;

            System.Data.DataTable table = CalculateElevationProfile(lineFeatureSet, demRaster);                           
            DataTable2CSV(table, csvFileName, ",");
            return true;
        }

        public static DataTable CalculateElevationProfile(IFeatureSet shpFile, IRaster demGrid)
        {
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("distance"));
            table.Columns.Add(new DataColumn("elevation"));

            // Only the first feature is sampled and any others are ignored.
            IFeature feature = shpFile.Features[0];
            for (int i = 0; i < feature.Coordinates.Count; i++)
            {
                // Vertex i pairs with vertex i+1, so the last vertex starts no segment. A
                // two-point line gives one segment, and a line with fewer than two vertices leaves
                // the table with only its headers.
                if (i == feature.Coordinates.Count - 1)
                    continue; //last point (e.g. two points per line)

                Coordinate start = feature.Coordinates[i];
                Coordinate end = feature.Coordinates[i + 1];
                // Segments must be handled in vertex order, because each call continues the
                // running distance from the last row already in the table.
                ExtractElevation(start.X, start.Y, end.X, end.Y, demGrid, table);
            }

            return table;
        }

        private static void ExtractElevation(double startX, double startY, double endX, double endY, IRaster demGrid,
                                            DataTable table)
        {
            double Ycoor = startY;
            double Xcoor = startX;
            double distTotal = 0;
            // Each segment is sampled at 100 evenly spaced points, both ends included, which gives
            // 99 steps.
            int num = 100;                  //total point number 

            double[] elevationValue = new double[num];
            double[] distance = new double[num];          

            // For example, a segment from (0,0) to (99,198) gives deltaX 1, deltaY 2, a step
            // length of sqrt(5) ≈ 2.236 and a segment total of about 221.4.
            double deltaX = (endX - startX) / (num - 1);
            double deltaY = (endY - startY) / (num - 1);
            double segmentLength = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY)); 

            //Calc elevation
            for (int i = 0; i < num; i++)
            {
                // Sample 0 is the start vertex at distance 0. Later points come from adding the
                // deltas one step at a time rather than from multiplying by i.
                if (i == 0)
                {
                    Xcoor = startX;
                    Ycoor = startY;
                }
                else
                {
                    Xcoor = Xcoor + deltaX;
                    Ycoor = Ycoor + deltaY;
                    distTotal = distTotal + segmentLength;
                }

                distance[i] = distTotal;
                elevationValue[i] = RasterEM.GetNearestValue(demGrid, Xcoor, Ycoor);
            }

            // An empty table means this is the first segment, so all 100 samples are added with
            // distances starting at 0.
            if (table.Rows.Count == 0)
            {
                for (int i = 0; i < elevationValue.Length; i++)
                {
                    DataRow myDataRow = table.NewRow();                 
                    myDataRow[0] = distance[i].ToString(CultureInfo.InvariantCulture);
                    myDataRow[1] = elevationValue[i].ToString(CultureInfo.InvariantCulture);
                    table.Rows.Add(myDataRow);            
                }
            }
            else
            {
                // Later segments skip sample 0, because it is the previous segment's end point and
                // is already in the table. Their distances are offset by the last stored distance,
                // which is parsed back from its string. If the first segment ends at 221.4, the
                // next row is 221.4 plus one step, so n segments give 100 + 99·(n−1) rows.
                int count = table.Rows.Count-1;
                double dist = Convert.ToDouble(table.Rows[count][0], CultureInfo.InvariantCulture);
                for (int i = 1; i < elevationValue.Length; i++)
                {
                    DataRow myDataRow = table.NewRow();
                    myDataRow[0] = (distance[i] + dist).ToString(CultureInfo.InvariantCulture);
                    myDataRow[1] = elevationValue[i].ToString(CultureInfo.InvariantCulture);
                    table.Rows.Add(myDataRow);
                }
            }
        }

        public Bitmap HelpImage
        {
            get { return null; }
        }

        public string HelpText
        {
            get
            {              
                return "Elevation Profile from DEM";
            }
        }

        public string HelpURL
        {
            get { return "HTTP://toolauthor.example"; }
        }

        public Bitmap Icon
        {
            get { return null; }
        }

        public Bitmap IconSmall
        {
            get { return null; }
        }

        /// <summary>
        /// Creates the parameter arrays returned by InputParameters and OutputParameters; before
        /// this runs they are null.
        /// </summary>
        public void Initialize()
        {
            _inputParam = new Parameter[2];
            _inputParam[0] = new RasterParam("DEM raster");
            _inputParam[0].HelpText = "The DEM with elevation values";
            _inputParam[1] = new LineFeatureSetParam("Line Feature Set");
            _inputParam[1].HelpText = "Polyline feature set. The elevation profile is calculated for the first polyline shape";
            _outputParam = new Parameter[1];
            _outputParam[0] = new SaveFilePram("Output Data Table");
            _outputParam[0].HelpText = "The output data table contains distance along path and elevation values";
        }

        public Parameter[] InputParameters
        {
            get { return _inputParam; }
        }

        public string Name
        {
            get { return "Elevation Profile"; }
        }

        public Parameter[] OutputParameters
        {
            get { return _outputParam; }
        }

        void ITool.ParameterChanged(Parameter sender)
        {
          
        }

        public string ToolTip
        {
            get { return "Calculate Elevation Profile"; }
        }

        public string UniqueName
        {
            get { return "toolAuthorElevationProfile"; }
        }
        public string WorkingPath
        {
            set { _workingPath = value; }
        }
        #endregion

        /// <summary>
        /// Writes one header line of column names and then one line per row. Fields are joined with
        /// seperateChar and written in their default string form, without quoting.
        /// </summary>
        public static void DataTable2CSV(DataTable table, string filename, string seperateChar)
        {
            // The writer is declared outside the try so that finally can close it. If the
            // constructor throws, the writer stays null and there is nothing to close.
            StreamWriter writer = null;
            try
            {
                // This StreamWriter constructor overwrites any existing file at that path.
                writer = new StreamWriter(filename);
                string string_Sep = "";
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (DataColumn col in table.Columns)
                {
                    // The separator starts empty and only becomes seperateChar after the first
                    // field, so lines never begin with a separator.
                    builder.Append(string_Sep);
                    builder.Append(col.ColumnName);
                    string_Sep = seperateChar;
                }
                writer.WriteLine(builder.ToString());
                foreach (DataRow row in table.Rows)
                {
                    string_Sep = "";
                    builder = new System.Text.StringBuilder();
                    foreach (DataColumn col in table.Columns)
                    {
                        builder.Append(string_Sep);
                        builder.Append(row[col.ColumnName]);
                        string_Sep = seperateChar;
                    }
                    writer.WriteLine(builder.ToString());
                }
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }
    }
}
