/*
 * Looks up localized text by key, returning null for a null key.
 */
namespace Framework
{
	public sealed class I18NManager : UnitySingleton<I18NManager>
	{
		protected I18NManager()
		{
		}

		public string GetString(string key)
		{
			if (key == null)
			{
				return null;
			}

			return I18NStrings.Get(key);
		}
	}
}
