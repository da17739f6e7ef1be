using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelmeRa
{
    /// <summary>
    /// A file PageMain may list.
    /// </summary>
    public class ImageFile
    {
        public string Path { get; set; }
        public Uri Uri { get; set; }
    }

    /// <summary>
    /// The .jpg, .hir, .vir and .rephir files of a folder, ordered by Common.sort_type (0 name, 1 time)
    /// and Common.sort_up. PageMain.LoadImg adds them to its list from the last one to the first,
    /// so for "up" (sort_up 0) they come here in descending order.
    /// </summary>
    public class PhotoList : IEnumerable<ImageFile>
    {
        private static readonly string[] Extensions = { ".jpg", ".hir", ".vir", ".rephir" };
        private readonly List<ImageFile> files;

        public PhotoList(string dir)
        {
            // Extensions are lowercased before the check, so .HIR and .Jpg match too. Only the top
            // folder is read.
            IEnumerable<FileInfo> infos = new DirectoryInfo(dir).GetFiles()
                .Where(f => Extensions.Contains(f.Extension.ToLower()));
            bool descending = Common.sort_up == 0;
            if (Common.sort_type == 1)
            {
                infos = descending ? infos.OrderByDescending(f => f.LastWriteTime) : infos.OrderBy(f => f.LastWriteTime);
            }
            else
            {
                // Names compare ordinally and ignore case, so "a10" sorts before "a2".
                infos = descending ? infos.OrderByDescending(f => f.Name, StringComparer.OrdinalIgnoreCase) : infos.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase);
            }
            // ToList runs the query once, here. Later enumerations do not read the folder again.
            files = infos.Select(f => new ImageFile { Path = f.FullName, Uri = new Uri(f.FullName) }).ToList();
        }

        public IEnumerator<ImageFile> GetEnumerator()
        {
            return files.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
