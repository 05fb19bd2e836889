// Stand-in for the Android launcher: hands the TordeNo app to the host of stubs/Android.
// Options: --extra NAME=VALUE (launch intent extra, e.g. notId=5), --referrer TEXT (install referrer).
namespace AndroidHost
{
	static class Program
	{
		static void Main(string[] args)
		{
			Android.App.AndroidHost.run(typeof(TordeNo.SplashScreen).Assembly, args);
		}
	}
}
