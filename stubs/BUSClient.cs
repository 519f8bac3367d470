// Stand-in for the service bus client BELROREL.ServiceBus.Controller.BUSClient: only the default
// command port that the zero-config nodes start from.
namespace BELROREL.ServiceBus.Controller
{
    public class BUSClient
    {
        public static string GetDefCommandPort()
        {
            return "6100";
        }
    }
}
