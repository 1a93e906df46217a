using System;
using System.IO;
using System.Text;

/// <summary>
/// Provides path helpers.
/// </summary>
internal sealed class PathHelper
{
    #region Ctor

    /// <summary>
    /// Static-only helper; never instantiated.
    /// </summary>
    private PathHelper()
    {
    }

    #endregion

    #region Max length constants

    /// <summary>
    /// The default maximum length of a short path (including file name).
    /// </summary>
    internal const int DefaultMaxShortPathLength = 60;

    #endregion

    #region Get short path

    /// <summary>
    /// Returns the shortened path name (based on the <see cref="DefaultMaxShortPathLength"/> constant).
    /// </summary>
    /// <param name="path">Path to shorten.</param>
    /// <returns>The shortened path ("..." at the beginning of the path if the path is longer
    /// than <see cref="DefaultMaxShortPathLength"/>).</returns>
    internal static string GetShortPath(string path)
    {
        return GetShortPath(path, DefaultMaxShortPathLength);
    }

    /// <summary>
    /// Returns the shortened path name.
    /// </summary>
    /// <param name="path">Path to shorten.</param>
    /// <param name="maxLength">Maximum length of the short path, including the file name (must be greater than zero).</param>
    /// <returns>The shortened path ("..." at the beginning of the path if the path is longer
    /// than <paramref name="maxLength"/>).</returns>
    internal static string GetShortPath(string path, int maxLength)
    {
        try
        {
            // Null or whitespace-only input yields an empty string.
            if ((path == null) || (path.Trim().Length == 0))
            {
                return string.Empty;
            }
            FileInfo info = new FileInfo(path);
            // A file name at or beyond the limit is returned alone, with no directory or root.
            if (info.Name.Length >= maxLength)
            {
                return info.Name;
            }
            StringBuilder builder = new StringBuilder();
            DirectoryInfo dir = info.Directory;
            // Directories are added from the innermost outward, stopping below the root, which is
            // prepended separately.
            while ((dir != null) && (dir.Parent != null))
            {
                // Directory names and the file name count toward the limit. The root and the
                // separators are not counted, so the result can be a little longer than maxLength.
                if ((builder.Length + dir.Name.Length + info.Name.Length) > maxLength)
                {
                    builder.Insert(0, string.Concat("...", Path.DirectorySeparatorChar));
                    break;
                }
                builder.Insert(0, string.Concat(dir.Name, Path.DirectorySeparatorChar));
                dir = dir.Parent;
            }
            builder.Insert(0, info.Directory.Root.Name);
            builder.Append(info.Name);
            return builder.ToString();
        }
        catch (Exception exc)
        {
            TraceHelper.TraceError(exc.ToString());
            // Any failure, such as a malformed path, returns the input unchanged.
            return path;
        }
    }

    #endregion    
}
