using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Xtractor.Tests
{
    // Each test runs in a fresh folder of its own: the program writes its keys, CSV files and log in the current folder.
    public abstract class TestFolder : IDisposable
    {
        /// <summary>
        /// Captured by a field initializer, so before the constructor changes folders.
        /// </summary>
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "xtractor-test-" + Guid.NewGuid().ToString("N"));

        protected TestFolder()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
        }

        public virtual void Dispose()
        {
            // Leave the folder before deleting it, since Windows refuses to delete a process's
            // current directory.
            Directory.SetCurrentDirectory(_previousFolder);
            Directory.Delete(Folder, true);
        }
    }
}
