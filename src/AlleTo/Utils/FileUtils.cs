/*
 * Wraps System.IO for file and folder tasks: overwriting moves and copies, recursive copy and
 * delete, whole-file text and byte I/O, and relative paths split on '/'. RelativePath is the only
 * method that combines the others. When its two paths share no first segment, it may copy a folder
 * with DirectoryCopy and then call itself again.
 */
using System;
using System.IO;
using UnityEngine;

namespace AlleTo.Utils
{
    public class FileUtils
    {

        #region CLASS_METHODS
        public FileUtils()
        {
        }

        /// <summary>
        /// File.Move throws when dest exists, so an existing file is deleted first.
        /// </summary>
        public static void MoveFileWithOverride(string ori, string dest)
        {
            if (File.Exists(dest))
            {
                File.Delete(dest);
            }
            File.Move(ori, dest);
        }

        /// <summary>
        /// File.Copy without the overwrite flag throws on an existing dest, which is why dest is
        /// deleted first.
        /// </summary>
        public static void CopyFileWithOverride(string ori, string dest)
        {
            if (File.Exists(dest))
            {
                File.Delete(dest);
            }
            File.Copy(ori, dest);
        }

        /// <summary>
        /// Splits both paths on '/' and finds the last common segment. For absPath a/b/c and relTo
        /// a/b/d/e.txt, same is 1, c adds one ../, then d/ and e.txt follow, giving ../d/e.txt.
        /// Empty segments from a trailing slash add no ../.
        /// </summary>
        public static string RelativePath(string absPath, string relTo, bool canChangePath, string changeTo = "")
        {

            string[] absParts = absPath.Split('/');
            string[] relParts = relTo.Split('/');

            int len = absParts.Length < relParts.Length ? absParts.Length : relParts.Length;
            int same = -1;

            for (int i = 0; i < len; i++)
            {
                if (absParts[i] == relParts[i])
                {
                    same = i;
                }
                else
                {
                    break; // Stop testing on first difference
                }
            }

            // With no common first segment, the method either returns relTo as it is or copies
            // relTo's folder into absPath/changeTo/<last non-empty segment>, skipping names
            // containing .meta. In the copy case it recurses with canChangePath false, so it
            // cannot loop.
            if (same == -1)
            {

                if (canChangePath)
                {
                    Debug.LogWarning("Path not on same root, moving it to destination folder...");
                    String[] segmentsToFolder = relTo.Split('/');
                    String pathToFile = (absPath.EndsWith("/") ? absPath : absPath + "/") + changeTo + (segmentsToFolder[segmentsToFolder.Length - 1].Trim() == string.Empty ? segmentsToFolder[segmentsToFolder.Length - 2] : segmentsToFolder[segmentsToFolder.Length - 1]);
                    FileUtils.DirectoryCopy(relTo, pathToFile, new string[] { ".meta" });
                    return FileUtils.RelativePath(absPath, pathToFile, false, "");
                }
                else
                {
                    Debug.LogWarning("Path not on same root, using second path as absolute...");
                    return relTo;
                }

            }

            var relativePath = new System.Text.StringBuilder();

            for (var i = same + 1; i < absParts.Length; i++)
            {
                if (absParts[i].Length > 0) relativePath.Append("../");
            }

            for (var i = same + 1; i < relParts.Length - 1; i++)
            {
                relativePath.Append(relParts[i] + "/");
            }
            // add the last file or directory to the path
            relativePath.Append(relParts[relParts.Length - 1]);

            return relativePath.ToString();
        }

        //follow method from https://msdn.microsoft.com/fr-fr/library/bb762914(v=vs.110).aspx
        public static void DirectoryCopy(string sourceDirName, string destDirName, string[] ignoreContain)
        {
            // Subdirectories are listed before the destination is created, so a destination inside
            // the source is not copied into itself.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();

            string temppath;
            bool ignored = false;

            foreach (FileInfo file in files)
            {
                // A file is skipped when its name contains any entry as a substring, not only as
                // an extension. A null list copies everything, and the same list applies in
                // subfolders. Existing destination files are overwritten.
                if (ignoreContain != null)
                {
                    ignored = false;
                    for(int i = 0; i < ignoreContain.Length; i++)
                    {
                        if (file.Name.Contains(ignoreContain[i]))
                        {
                            ignored = true;
                            break;
                        }

                    }
                    if (ignored)
                    {
                        continue;
                    }
                }

                temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            foreach (DirectoryInfo subdir in dirs)
            {
                temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, ignoreContain);
            }
        }

        //follow methods from http://stackoverflow.com/questions/7624738/deleting-a-directory-saying-access-denied
        public static void DeleteDirectoryWithPermissions(string targetDir)
        {
            // Attributes are reset to Normal because File.Delete fails on read-only files.
            // Subfolders are emptied depth-first, so the final non-recursive Directory.Delete
            // finds the folder empty.
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectoryWithPermissions(dir);
            }

            Directory.Delete(targetDir, false);
        }

        /// <summary>
        /// Walks up the parents of path and returns the name, not the full path, of the first
        /// ancestor whose name contains contains. It returns null for empty paths or paths without
        /// the platform separator. For example, /a/proj_x/b/f with proj returns proj_x.
        /// </summary>
        public static string FindDirectoryInPath(string path, string contains)
        {
            if (String.IsNullOrEmpty(path) || !path.Contains(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                return null;
            }
            DirectoryInfo tempDir = Directory.GetParent(path);
            if (tempDir == null)
            {
                return null;
            }
            if (tempDir.Name.Contains(contains))
            {
                return tempDir.Name;
            }
            else
            {
                return FileUtils.FindDirectoryInPath(tempDir.FullName, contains);
            }
        }

        /// <summary>
        /// StreamReader defaults to UTF-8 and honours a byte-order mark.
        /// </summary>
        public static string FileToText(string path)
        {
            StreamReader sr = new StreamReader(path);
            string text = sr.ReadToEnd();

            sr.Close();

            return text;
        }

        /// <summary>
        /// Splits on '\n' only, so CRLF lines keep a trailing '\r', and a final newline yields an
        /// empty last element.
        /// </summary>
        public static string[] FileToLines(string path)
        {
            StreamReader sr = new StreamReader(path);
            string[] lines = sr.ReadToEnd().Split('\n');

            sr.Close();

            return lines;
        }

        /// <summary>
        /// With append false the file is created or overwritten; with true the text goes to its
        /// end.
        /// </summary>
        public static void TextToFile(string path, string text, bool append = false)
        {
            StreamWriter sw = new StreamWriter(path, append);

            sw.Write(text);

            sw.Close();
        }

        /// <summary>
        /// fileMode decides create, truncate or append behaviour, and FileShare.None keeps other
        /// opens out while writing.
        /// </summary>
        public static void BytesToFile(string path, byte[] bytes, FileMode fileMode)
        {
            FileStream fs = new FileStream(path, fileMode, FileAccess.Write, FileShare.None);

            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write(bytes);
            writer.Close();
            fs.Close();
        }

        /// <summary>
        /// Reads the whole file, replaces every occurrence and rewrites the file from the start. An
        /// empty toReplace makes String.Replace throw.
        /// </summary>
        public static void ReplaceInFile(string path, string toReplace, string toReplaceWith)
        {
            FileUtils.TextToFile(path, FileUtils.FileToText(path).Replace(toReplace, toReplaceWith));
        }
        #endregion
    }
}
