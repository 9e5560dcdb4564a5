// Stand-in for the Xbox 360 runtime's Thread.SetProcessorAffinity (System.Threading): does nothing, as there is
// no core to pin to here.
namespace System.Threading
{
    public static class ProcessorAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
