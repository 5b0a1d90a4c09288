/*
 * Gives each file name a full path inside the MyDocuments special folder, and is registered with
 * Xamarin.Forms' DependencyService as the IFileHelper implementation.
 */
using System;
using Peltabex.Parade.Droid;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(Peltabex.Parade.Droid.FileHelper))]

namespace Peltabex.Parade.Droid
{
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return Path.Combine(path, filename);
        }
    }
}
