/*
 * Checks helper round trips and sample values: big-endian integer packing, a CRC64 that changes
 * when one bit flips, and XOR encoding undone by decoding with the same repeating key. It also
 * covers bit and half-word packing, an easing lerp and a Bezier point.
 */
using System;
using mySystem.util;
using mySystem.graph;
using Xunit;

public class UtilTests
{
	[Fact]
	public void EncodeUtilWritesBigEndianAndReadsItBack()
	{
		Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, EncodeUtil.intToByteAry(0x12345678));
		Assert.Equal(-2, EncodeUtil.byteAryToInt(EncodeUtil.intToByteAry(-2)));
		// long.MinValue + 5 sets the top sign bit and low bits, so the round trip spans the high
		// and low bytes.
		Assert.Equal(long.MinValue + 5, EncodeUtil.byteAryToLong(EncodeUtil.longToByteAry(long.MinValue + 5)));
		Assert.Equal((short)-300, EncodeUtil.byteAryToShort(EncodeUtil.shortToByteAry(-300)));
	}

	[Fact]
	public void Crc64ChangesWithTheData()
	{
		byte[] a = { 1, 2, 3, 4 };
		long v = CRC64.getValue(a);
		Assert.Equal(v, CRC64.getValue(new byte[] { 1, 2, 3, 4 }));
		a[2] ^= 0x10;
		Assert.NotEqual(v, CRC64.getValue(a));
	}

	[Fact]
	public void EncrypterDecodeUndoesEncodeWithARepeatingKey()
	{
		byte[] key = { 0x5A, 0x01, 0x7F };
		byte[] plain = { 0, 1, 2, 3, 4, 5, 6 };
		byte[] data = (byte[])plain.Clone();
		Encrypter.encode(data, key);
		Assert.Equal(0x5A, data[0]);
		// The three-byte key repeats: byte 0 is 0 ^ 0x5A, and byte 3 wraps back to key[0], giving
		// 3 ^ 0x5A.
		Assert.Equal(3 ^ 0x5A, data[3]);
		Encrypter.decode(data, key);
		Assert.Equal(plain, data);
	}

	[Fact]
	public void BitUtilJoinsAndSplitsHalfWords()
	{
		Assert.True(BitUtil.check(BitUtil.on(0, 4), 4));
		Assert.False(BitUtil.check(BitUtil.off(0xFF, 4), 4));
		int joined = BitUtil.join((short)0x1234, (short)-1);
		Assert.Equal(new short[] { 0x1234, -1 }, BitUtil.split(joined));
		Assert.Equal(new int[] { 7, -8 }, BitUtil.split(BitUtil.join(7, -8)));
	}

	[Fact]
	public void GraphLerpSlowsDownTowardsItsEnd()
	{
		Assert.Equal(0, Graph.lerp(0, 100, 10, 0));
		Assert.Equal(18, Graph.lerp(0, 100, 10, 1));
		// Steps past the end give the same value as step 9 of 10, so step 50 equals step 9.
		Assert.Equal(Graph.lerp(0, 100, 10, 9), Graph.lerp(0, 100, 10, 50));
		int[] mid = Graph.bezier(0, 0, 100, 100, 200, 0, 2048, null);
		// Control points (0,0), (100,100) and (200,0) at parameter 2048 give (100, 50), the
		// curve's midpoint.
		Assert.Equal(100, mid[0]);
		Assert.Equal(50, mid[1]);
	}
}
