/*
 * Looks up strings by id in the assembly's "Strings" resources and formats them with any arguments
 * given. A null id becomes empty, and an id with no resource is returned as its own text. The
 * resource manager is created on the first lookup.
 */
using System.Resources;
using System.Reflection;

#region Internal classes

internal sealed class ResHelper
{
	private static ResourceManager _s_resMgr = null;

	public static string GetString(string id, params object[] args)
	{
		ValidateId(ref id);
		string str = GetResString(id);
		return string.Format(str, args);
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

	private static string GetResString(string id)
	{
		EnsureResMgr();
		string result = _s_resMgr.GetString(id);
		// A missing resource yields the id itself, which the formatting overloads then use as the
		// format string.
		if (result == null)
		{
			return id;
		}
		else
		{
			return result;
		}
	}

	private static void ValidateId(ref string id)
	{
		if (id == null)
		{
			id = "";
		}
	}

	private static void EnsureResMgr()
	{
		if (_s_resMgr != null)
		{
			return;
		}
		// Checked again inside the lock so two threads racing on first use create only one
		// manager.
		lock (typeof(ResHelper))
		{
			if (_s_resMgr != null)
			{
				return;
			}
			_s_resMgr = new ResourceManager("Strings", typeof(ResHelper).Assembly);
		}
	}

	private ResHelper()
	{
	}
}

#endregion
