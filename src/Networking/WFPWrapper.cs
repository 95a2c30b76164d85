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

        public static void BlockInternet() { Command(BLOCK_INTERNET); }
        public static void UnblockInternet() { Command(UNBLOCK_INTERNET); }
        public static void SplitTunnelOn() { Command(SPLIT_TUNNEL_ON); }
        public static void SplitTunnelOff() { Command(SPLIT_TUNNEL_OFF); }
        public static void ReloadConfig() { Command(RELOAD_CONFIG); }
        public static void ReloadBlockConfig() { Command(RELOAD_BLOCK_CONFIG); }
        public static void CloseEngine() { Command(CLOSE_ENGINE); }

        //// Exit stops the service and nothing else starts it again, so a command starts it first
        static void Command(int code)
        {
            StartTunnelService();
            Call(service => service.ExecuteCommand(code));
        }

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
