// Stand-in for MapWindow 6's data API: only what ElevationProfileTool and the example call.
// Raster.Open reads an ESRI ASCII grid; FeatureSet.Open hands shapefiles on to NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MapWindow.Geometries;

namespace MapWindow.Data
{
    public interface IRaster
    {
        double XllCorner { get; }
        double YllCorner { get; }
        double CellSize { get; }
        double NoDataValue { get; }
        double[,] Values { get; }
    }

    public class Raster : IRaster
    {
        public double XllCorner { get; private set; }
        public double YllCorner { get; private set; }
        public double CellSize { get; private set; }
        public double NoDataValue { get; private set; }
        public double[,] Values { get; private set; }

        public static Raster Open(string fileName)
        {
            string[] tokens = File.ReadAllText(fileName).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, double> header = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            for (; char.IsLetter(tokens[i][0]); i += 2)
                header[tokens[i]] = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);

            Raster raster = new Raster
            {
                XllCorner = header["xllcorner"],
                YllCorner = header["yllcorner"],
                CellSize = header["cellsize"],
                NoDataValue = header.GetValueOrDefault("nodata_value", -9999),
                Values = new double[(int)header["nrows"], (int)header["ncols"]]
            };
            for (int row = 0; row < raster.Values.GetLength(0); row++)
                for (int col = 0; col < raster.Values.GetLength(1); col++)
                    raster.Values[row, col] = double.Parse(tokens[i++], CultureInfo.InvariantCulture);
            return raster;
        }
    }

    public static class RasterEM
    {
        public static double GetNearestValue(IRaster raster, double x, double y)
        {
            int rows = raster.Values.GetLength(0);
            int row = (int)Math.Floor((raster.YllCorner + rows * raster.CellSize - y) / raster.CellSize);
            int col = (int)Math.Floor((x - raster.XllCorner) / raster.CellSize);
            if (row < 0 || row >= rows || col < 0 || col >= raster.Values.GetLength(1))
                return raster.NoDataValue;
            return raster.Values[row, col];
        }
    }

    public interface IFeature
    {
        IList<Coordinate> Coordinates { get; }
    }

    public interface IFeatureSet
    {
        IList<IFeature> Features { get; }
    }

    public class Feature : IFeature
    {
        public IList<Coordinate> Coordinates { get; } = new List<Coordinate>();
    }

    public class FeatureSet : IFeatureSet
    {
        public IList<IFeature> Features { get; } = new List<IFeature>();

        public static FeatureSet Open(string fileName)
        {
            FeatureSet featureSet = new FeatureSet();
            foreach (var geometry in NetTopologySuite.IO.Esri.Shapefile.ReadAllGeometries(fileName))
            {
                Feature feature = new Feature();
                foreach (var c in geometry.Coordinates)
                    feature.Coordinates.Add(new Coordinate { X = c.X, Y = c.Y });
                featureSet.Features.Add(feature);
            }
            return featureSet;
        }
    }
}

namespace MapWindow.Geometries
{
    public class Coordinate
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
