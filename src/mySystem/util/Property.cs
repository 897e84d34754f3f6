/*
 * Stores five typed arrays (child Property objects, ints, longs, strings and byte arrays) and
 * converts them to and from a byte stream. The setters and constructors copy what they receive,
 * deep for byte arrays and children, so the caller keeps its own arrays. toByteArray writes a
 * section count, then for each type its id, its element count and its elements. Children, strings
 * and byte arrays are written as blobs by StreamUtil.write with its flag set to true and read back
 * by StreamUtil.read with the same flag. load reads this layout and hands each section to read.
 */
namespace mySystem.util
{
	using ByteArrayInputStream = mySystem.io.ByteArrayInputStream;
	using ByteArrayOutputStream = mySystem.io.ByteArrayOutputStream;
	using DataOutputStream = mySystem.io.DataOutputStream;
	using InputStream = mySystem.io.InputStream;
	using OutputStream = mySystem.io.OutputStream;

	/// <summary>
	/// プロパティデータクラスは設定、スコアの保存などで使用する。シリアライズ、デシリアライズも可能。
	/// </summary>
	public class Property
	{
		/// <summary>
		/// These ids double as section ids in the stream and as the loop index in toByteArray, so
		/// they must keep the values 0 to 4 in this order.
		/// </summary>
		public static readonly int TYPE_PRO = 0;
		public static readonly int TYPE_INT = 1;
		public static readonly int TYPE_LNG = 2;
		public static readonly int TYPE_STR = 3;
		public static readonly int TYPE_BIN = 4;

		/// <summary>
		/// One past the last type id; getTypeNum returns it as the number of sections written.
		/// </summary>
		private static readonly int TYPE_END = 5;

		/// <summary>
		/// プロパティ項目　※Property型
		/// </summary>
		public Property[] pros;

		/// <summary>
		/// プロパティ項目　※int型
		/// </summary>
		public int[] ints;
		/// <summary>
		/// プロパティ項目　※long型
		/// </summary>
		public long[] lngs;
		/// <summary>
		/// プロパティ項目　※String型
		/// </summary>
		public string[] strs;
		/// <summary>
		/// プロパティ項目　※byte配列型
		/// </summary>
		public byte[][] bins;

		public Property()
		{

		}

		/// <summary>
		/// 設定データを渡して作るので指定された型の単位以外はクローンとして作成されます。
		/// </summary>
		public Property(Property[] pros, int[] ints, long[] lngs, string[] strs, byte[][] bins)
		{
			// Each setter replaces its field, so a null argument leaves that field null.
			setData(ints);
			setData(lngs);
			setData(strs);
			setData(bins);
			setData(pros);
		}

		/// <summary>
		/// Propertyクラスのオブジェクトの簡素な複製クラス（子Propertyクラスはクローンとして作成）
		/// </summary>
		public Property(Property property)
		{
			// A null source leaves every array null. setData(Property[]) relies on this, so null
			// children become empty Property objects.
			if (property == null)
				return;

			setData(property.ints);
			setData(property.lngs);
			setData(property.strs);
			setData(property.bins);
			setData(property.pros);
		}

		/// <summary>
		/// 整数配列の設定・保存 </summary>
		/// <param name="data">整数配列の設定データ（クローンを作成します）</param>
		public void setData(int[] data)
		{
			ints = null;

			if (data == null)
				return;
			ints = new int[data.Length];
			System.Array.Copy(data, 0, ints, 0, ints.Length);
		}

		/// <summary>
		/// 長整数配列の設定・保存 </summary>
		/// <param name="data">長整数配列の設定データ（クローンを作成します）</param>
		public void setData(long[] data)
		{
			lngs = null;

			if (data == null)
				return;
			lngs = new long[data.Length];
			System.Array.Copy(data, 0, lngs, 0, lngs.Length);
		}

		/// <summary>
		/// 文字配列の設定・保存 </summary>
		/// <param name="data">文字配列の設定データ（クローンを作成します）</param>
		public void setData(string[] data)
		{
			strs = null;

			if (data == null)
				return;
			strs = new string[data.Length];
			System.Array.Copy(data, 0, strs, 0, strs.Length);
		}

		/// <summary>
		/// Byte配列配列の設定・保存 </summary>
		/// <param name="data">Byte配列配列の設定データ（クローンを作成します）</param>
		public void setData(byte[][] data)
		{
			bins = null;

			if (data == null)
				return;
			bins = new byte[data.Length][];
			for (int i = 0; i < bins.Length; i++)
			{
				bins[i] = new byte[data[i].Length];
				System.Array.Copy(data[i], 0, bins[i], 0, bins[i].Length);
			}
		}

		/// <summary>
		/// Propertyクラスのオブジェクトの設定・保存 </summary>
		/// <param name="data">Propertyクラスのオブジェクトの設定データ（クローンを作成します）</param>
		public void setData(Property[] data)
		{
			pros = null;

			if (data == null)
				return;
			pros = new Property[data.Length];
			for (int i = 0; i < pros.Length; i++)
				pros[i] = new Property(data[i]);
		}

		/// <summary>
		/// ファイルの読み込み </summary>
		/// <param name="data">読み込み元となる02進数の配列</param>
		public void load(byte[] data)
		{
			// The stream is closed in finally, so it is released even when parsing throws.
			ByteArrayInputStream inbites = null;
			try
			{
				inbites = new ByteArrayInputStream(data);
				load(inbites);
			}
			finally
			{
				if (inbites != null)
					inbites.close();
				inbites = null;
			}
		}

		/// <summary>
		/// InputStreamからの読み込み </summary>
		/// <param name="input">InputStream元</param>
		/// <exception cref="Exception">InputStream中でエラーが起きた場合</exception>
		public void load(InputStream input)
		{
			// The first int is the section count. Each section's type id and element count are
			// read here, and the elements are left to read, which ignores an id outside 0 to 4 and
			// consumes none of its data.
			int size = StreamUtil.readInt(input);
			for (int i = 0; i < size; i++)
			{
				int type, size_;
				byte[] ids = null;
				type = StreamUtil.readInt(input);
				size_ = StreamUtil.readInt(input);
				read(input, type, size_, ids);
			}
		}

		public byte[] toByteArray()
		{
			ByteArrayOutputStream bout = null;
			try
			{
				bout = new ByteArrayOutputStream();
				toByteArray(bout);
				return bout.toByteArray();
			}
			finally
			{
				if (bout != null)
					bout.close();
				bout = null;
			}
		}

		/// <summary>
		/// 保存の直列化ファイルを作る
		/// </summary>
		/// <param name="os">保存場所</param>
		public void toByteArray(OutputStream os)
		{
			// All five sections are written even when an array is null, with an element count of
			// 0. A fresh Property loaded from this stream therefore gets zero-length arrays where
			// the source had null.
			int size = getTypeNum();
			StreamUtil.writeInt(os, size);
			for (int type = 0; type < size; type++)
			{
				StreamUtil.writeInt(os, type);
				StreamUtil.writeInt(os, this.size(type));
				write(os, type);
			}
		}

		/// <summary>
		/// 読み込み </summary>
		protected void read(InputStream input, int type, int size, byte[] ids)
		{
			// An array that already exists keeps its length. Elements past that length are still
			// read from the stream, which keeps later sections aligned, but they are dropped. Only
			// a null array is allocated with the stream's count. For example, loading three ints
			// into an existing ints of length 2 keeps the first two and discards the third.
			if (type == TYPE_PRO)
			{
				if (pros == null)
					pros = new Property[size];
				for (int i = 0; i < size; i++)
				{
					// The existing child, if any, is copied first and the nested blob is loaded
					// over the copy, so the same length rule applies inside children.
					Property pro_ = new Property(i < pros.Length ? pros[i] : null);
					pro_.load(StreamUtil.read(input, true));
					if (0 <= i && i < pros.Length)
						pros[i] = pro_;
				}
			}
			else if (type == TYPE_INT)
			{
				if (ints == null)
					ints = new int[size];
				for (int i = 0; i < size; i++)
				{
					int value = StreamUtil.readInt(input);
					if (0 <= i && i < ints.Length)
						ints[i] = value;
				}
			}
			else if (type == TYPE_LNG)
			{
				if (lngs == null)
					lngs = new long[size];
				for (int i = 0; i < size; i++)
				{
					long value = StreamUtil.readLong(input);
					if (0 <= i && i < lngs.Length)
						lngs[i] = value;
				}
			}
			else if (type == TYPE_STR)
			{
				if (strs == null)
					strs = new string[size];
				for (int i = 0; i < size; i++)
				{
					byte[] buf = StreamUtil.read(input, true);
					if (0 <= i && i < strs.Length)
					{
						strs[i] = StringUtil.getString(buf);
					}
				}
			}
			else if (type == TYPE_BIN)
			{
				if (bins == null)
					bins = new byte[size][];
				for (int i = 0; i < size; i++)
				{
					byte[] buf = StreamUtil.read(input, true);
					if (0 <= i && i < bins.Length)
					{
						bins[i] = buf;
					}
				}
			}
		}

		/// <summary>
		/// 保存データ作成
		/// </summary>
		protected void write(OutputStream os, int type)
		{
			if (type == TYPE_PRO)
			{
				if (pros == null)
					return;
				for (int i = 0; i < pros.Length; i++)
				{
					StreamUtil.write(os, pros[i].toByteArray(), true);
				}
			}
			else if (type == TYPE_INT)
			{
				if (ints == null)
					return;
				for (int i = 0; i < ints.Length; i++)
				{
					StreamUtil.writeInt(os, ints[i]);
				}
			}
			else if (type == TYPE_LNG)
			{
				if (lngs == null)
					return;
				for (int i = 0; i < lngs.Length; i++)
				{
					StreamUtil.writeLong(os, lngs[i]);
				}
			}
			else if (type == TYPE_STR)
			{
				if (strs == null)
					return;
				for (int i = 0; i < strs.Length; i++)
				{
					// Strings are written as UTF-8 bytes; read turns them back into strings with
					// StringUtil.getString.
					StreamUtil.write(os, System.Text.Encoding.UTF8.GetBytes(strs[i]), true);
				}
			}
			else if (type == TYPE_BIN)
			{
				if (bins == null)
					return;
				for (int i = 0; i < bins.Length; i++)
				{
					StreamUtil.write(os, bins[i], true);
				}
			}
		}

		/// <summary>
		/// 種類毎の配列の大きさの取得 </summary>
		/// <param name="type">最上位の型</param>
		public int size(int type)
		{
			// Returns 0 for a null array or an unknown type, which makes toByteArray write an
			// empty section.
			if (type == TYPE_PRO && pros != null)
				return pros.Length;
			else if (type == TYPE_INT && ints != null)
				return ints.Length;
			else if (type == TYPE_LNG && lngs != null)
				return lngs.Length;
			else if (type == TYPE_STR && strs != null)
				return strs.Length;
			else if (type == TYPE_BIN && bins != null)
				return bins.Length;
			return 0;
		}

		public int getTypeNum()
		{
			return TYPE_END;
		}

		public string getTypeTag(int type)
		{
			if (type == TYPE_PRO)
				return "pro";
			else if (type == TYPE_INT)
				return "int";
			else if (type == TYPE_LNG)
				return "lng";
			else if (type == TYPE_STR)
				return "str";
			else if (type == TYPE_BIN)
				return "bin";
			return null;
		}

		/// <summary>
		/// Empties each byte array but keeps the count, so a later save still writes bins.Length
		/// entries, each of length zero.
		/// </summary>
		public void disposeBin()
		{
			if (bins != null)
				for (int i = 0; i < bins.Length; i++)
					bins[i] = new byte[0];
		}
	}
}
