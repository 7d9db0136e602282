using System;

namespace Dormouse.Syrilio
{
	/// <summary>
	/// A fault raised by the game. Its message is the format filled with the arguments, its
	/// Source names where it was raised, and its InnerException is a T with the same message, so
	/// a caller can tell the kind of fault.
	/// </summary>
	public class SyrilioException<T> : Exception where T : Exception
	{
		public SyrilioException(string source, string format, params object[] args)
			: base(string.Format(format, args), (T)typeof(T).GetConstructor(new[] { typeof(string), typeof(Exception) }).Invoke(new object[] { string.Format(format, args), null }))
		{
			Source = source;
		}
	}
}
