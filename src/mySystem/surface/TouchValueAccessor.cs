/*
 * What a touch surface reads and writes through: the form (or process) on top. A touch value packs
 * its type in the high 16 bits and its value in the low 16 bits; the type picks what is read or
 * written (TouchEvent.KEY is a key click).
 */
namespace mySystem.surface
{
	public interface TouchValueAccessor
	{
		/// <summary>The current value of the given type (type's low 16 bits are ignored).</summary>
		int getTouchValue(int type, int index);

		/// <summary>Sets the value of the given type (type's low 16 bits are ignored).</summary>
		void setTouchValue(int type, int value);
	}
}
