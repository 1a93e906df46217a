/*
 * Looks up strings by id in the "Strings" resources of this assembly, and some overloads format
 * them with string.Format. The ResourceManager is created on the first lookup and then shared by
 * all calls.
 */
using System.Resources;
using Debug = System.Diagnostics.Debug;

/// <summary>
/// Provides resource helpers.
/// </summary>
internal sealed class ResHelper
{
    #region Ctor

    private ResHelper() {}

    #endregion

    #region Private members

    private static ResourceManager _s_resMgr;

    #endregion

    #region Resource handling

    /// <summary>
    /// If the found string has a placeholder index beyond the supplied args, string.Format throws
    /// FormatException.
    /// </summary>
    public static string GetString(string id, params object[] args)
    {
        ValidateId(ref id);
        string format = GetResString(id);
        return string.Format(format, args);
    }

    public static string GetString(string id)
    {
        ValidateId(ref id);
        return GetResString(id);
    }

    public static string GetString(string id, object arg1)
    {
        ValidateId(ref id);
        return string.Format(GetResString(id), arg1);
    }

    public static string GetString(string id, object arg1, object arg2)
    {
        ValidateId(ref id);
        return string.Format(GetResString(id), arg1, arg2);
    }

    /// <summary>
    /// A missing resource returns the id itself, so an unknown id "Err1" comes back as "Err1" and
    /// still serves as the format string.
    /// </summary>
    private static string GetResString(string id)
    {
        EnsureResMgr();
        string s = _s_resMgr.GetString(id);
        if (s == null)
        {
            return id;
        }
        return s;
    }

    /// <summary>
    /// Replaces a null id with an empty string before lookup.
    /// </summary>
    private static void ValidateId(ref string id)
    {
        if (id == null)
        {
            id = string.Empty;
        }
    }

    private static void EnsureResMgr()
    {
        if (_s_resMgr != null)
        {
            // Short-circuits a serious of locks if the res manager is already initialized
            return;
        }
        // The second null check inside the lock stops two threads that both passed the first check
        // from each creating a manager.
        lock (typeof(ResHelper))
        {
            // Maybe it was initialized while waiting for the lock to be released
            if (_s_resMgr != null)
            {
                return;
            }
            // Still not initialized, initialize it
            _s_resMgr = new ResourceManager("Strings", typeof(ResHelper).Assembly);
        }
    }

    #endregion
}
