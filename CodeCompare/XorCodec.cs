/// <summary>
/// XORs each byte of data in place with a key byte, the previous input byte and a linear
/// congruential keystream refreshed every two bytes, then returns the same array. The key needs at
/// least three bytes.
/// </summary>
internal static class XorCodec {
  public static byte[] ApplyXorCipher(byte[] key, byte[] data) {
    byte h = key[1];
    int n = data.Length;
    byte i = (byte)(n + 11 ^ h + 7);
    uint k = key[0] | (uint)key[2] << 8;
    k += ((uint)i) << 3;
    ushort m = 0;
    for (int j = 0; j < n; j++) {
      if ((j & 1) == 0) {
        k *= 214013U;
        k += 2531011;
        m = (ushort)(k >> 16);
      }
      byte b1 = (byte)m;
      m >>= 8;
      int v = data[j];
      data[j] = (byte)(v ^ h ^ i + 3 ^ b1);
      i = (byte)v;
    }
    return data;
  }
}
