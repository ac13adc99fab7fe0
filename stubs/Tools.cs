// Stand-in for MapWindow 6's toolbox API: only what ElevationProfileTool and the example call.
using System.Drawing;
using MapWindow.Tools.Param;

namespace MapWindow.Tools
{
    public interface ICancelProgressHandler
    {
    }

    public interface ITool
    {
        System.Version Version { get; }
        string Author { get; }
        string Category { get; }
        string Description { get; }
        bool Execute(ICancelProgressHandler cancelProgressHandler);
        Bitmap HelpImage { get; }
        string HelpText { get; }
        string HelpURL { get; }
        Bitmap Icon { get; }
        Bitmap IconSmall { get; }
        void Initialize();
        Parameter[] InputParameters { get; }
        string Name { get; }
        Parameter[] OutputParameters { get; }
        void ParameterChanged(Parameter sender);
        string ToolTip { get; }
        string UniqueName { get; }
        string WorkingPath { set; }
    }
}

namespace MapWindow.Tools.Param
{
    public abstract class Parameter
    {
        protected Parameter(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string HelpText { get; set; }
        public object Value { get; set; }
    }

    public class RasterParam : Parameter
    {
        public RasterParam(string name) : base(name)
        {
        }
    }

    public class LineFeatureSetParam : Parameter
    {
        public LineFeatureSetParam(string name) : base(name)
        {
        }
    }

    public class SaveFilePram : Parameter
    {
        public SaveFilePram(string name) : base(name)
        {
        }
    }
}
