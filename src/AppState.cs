/// <summary>
/// Holds one static table shared process-wide; null until something assigns it.
/// </summary>
internal class AppState
{
	internal static System.Collections.Hashtable Entries;
}
