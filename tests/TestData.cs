using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives each test a fresh absolute folder, filled from a data folder copied beside the tests.
    /// </summary>
    public static class TestData
    {
        public static string NewFolder(string source = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (source != null)
                foreach (var f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, source)))
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            return dir;
        }
    }
}
