namespace Lanretor.Util
{
	/// <summary>
	/// An int kept masked in memory; read it back with an (int) conversion.
	/// </summary>
	public struct EncryptedInt
	{
		private const int MASK = 0x5A3C96E1;

		private readonly int _masked;

		public EncryptedInt(int value)
		{
			_masked = value ^ MASK;
		}

		public static implicit operator int(EncryptedInt value)
		{
			return value._masked ^ MASK;
		}
	}
}
