using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace ValraTo.Networking
{
    public static class WFPWrapper
    {
        const string serviceName = "GaltaviaWFPCallouts";
        //// the service's own control codes (128-255); on the reload codes it reads its registry Parameters again
        const int BLOCK_INTERNET = 128, UNBLOCK_INTERNET = 129, SPLIT_TUNNEL_ON = 130, SPLIT_TUNNEL_OFF = 131,
            RELOAD_CONFIG = 132, RELOAD_BLOCK_CONFIG = 133, CLOSE_ENGINE = 134;

        public static int hresult = 0;

        public static bool driverServiceExist()
        {
            return Call(service => { _ = service.Status; });
        }

        public static void StartTunnelService()
        {
            Call(service =>
            {
                if (service.Status == ServiceControllerStatus.Stopped)
                    service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
            });
        }

        public static void StopTunnelService()
        {
            Call(service =>
            {
                if (service.Status == ServiceControllerStatus.Running)
                    service.Stop();
            });
        }

        public static void BlockInternet() { Call(service => service.ExecuteCommand(BLOCK_INTERNET)); }
        public static void UnblockInternet() { Call(service => service.ExecuteCommand(UNBLOCK_INTERNET)); }
        public static void SplitTunnelOn() { Call(service => service.ExecuteCommand(SPLIT_TUNNEL_ON)); }
        public static void SplitTunnelOff() { Call(service => service.ExecuteCommand(SPLIT_TUNNEL_OFF)); }
        public static void ReloadConfig() { Call(service => service.ExecuteCommand(RELOAD_CONFIG)); }
        public static void ReloadBlockConfig() { Call(service => service.ExecuteCommand(RELOAD_BLOCK_CONFIG)); }
        public static void CloseEngine() { Call(service => service.ExecuteCommand(CLOSE_ENGINE)); }

        static bool Call(Action<ServiceController> action)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                    action(service);
                hresult = 0;
                return true;
            }
            catch (Exception err)
            {
                Win32Exception win32 = err.InnerException as Win32Exception;
                hresult = win32 != null ? unchecked((int)0x80070000) | win32.NativeErrorCode : err.HResult;
                AppCoordinator.DebugOutput("WFPWrapper: " + err.Message);
                return false;
            }
        }
    }
}
