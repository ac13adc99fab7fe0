/*
 * Runs the elevation profile tool from the command line: prints the tool's details and each
 * parameter's help, then profiles the raster file args[0] along the line file args[1], writes the
 * result to args[2], and exits with 0 on success or 1 on failure.
 */
using System;
using System.Linq;
using MapWindow.Data;
using MapWindow.Tools.Param;
using SkiingTools;

namespace Example
{
    public static class Program
    {
        // Does the toolbox's part: shows the tool and its parameters, fills them and runs the tool.
        public static int Main(string[] args)
        {
            ElevationProfileTool tool = new ElevationProfileTool();
            tool.Initialize();
            Console.WriteLine(tool.Category + " / " + tool.Name + ": " + tool.Description);
            foreach (Parameter param in tool.InputParameters.Concat(tool.OutputParameters))
                Console.WriteLine("  " + param.Name + ": " + param.HelpText);

            // Fewer than three arguments throw here or just below, before Execute runs.
            tool.InputParameters[0].Value = Raster.Open(args[0]);
            tool.InputParameters[1].Value = FeatureSet.Open(args[1]);
            tool.OutputParameters[0].Value = args[2];
            bool succeeded = tool.Execute(null);
            Console.WriteLine(succeeded ? "Succeeded: " + args[2] : "Failed");
            return succeeded ? 0 : 1;
        }
    }
}
