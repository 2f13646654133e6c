namespace iSetupCom
{
	/// <summary>
	/// Shared flags of frmMain's activation handlers.
	/// </summary>
	internal static class Module1
	{
		public static int ibonDeActive;
		/// <summary>
		/// Bit 1 marks that cnh has been reset.
		/// </summary>
		public static uint cni;
		public static int cnh;
	}
}
