using System;
using System.IO;
using BogheCore.Services.Impl;
using Xunit;

// The program's services are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace W10v2.Tests
{
    /// <summary>
    /// Points the user's application-data folder, where the program keeps its data, at a fresh temporary folder before any service is made.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string DataFolder;

        static TestEnvironment()
        {
            // Mono takes the application-data folder from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "w10v2-tests-" + Guid.NewGuid().ToString("N")));
            DataFolder = ServiceManager.DefaultApplicationDataPath;
            Directory.CreateDirectory(DataFolder);
        }

        /// <summary>
        /// Call first in every test class's constructor.
        /// </summary>
        public static void Init() { }
    }
}
