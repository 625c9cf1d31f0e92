// The iOS purchase, receipt check, rating and local push: the README's example.
using System;
using System.IO;
using BelviNia;
using BelviNia.LANLANIA;
using Xunit;

namespace Game.Tests
{
    public class IosTests : GameTest
    {
        [Fact]
        public void ReadmeExample()
        {
            // Writes may come from more than one thread, so the log is wrapped in a synchronized
            // writer; the old writer is kept for the finally block.
            var log = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(TextWriter.Synchronized(log));
            // The finally block stops this service and clears UNITY_WWW_HOSTS, so later tests do
            // not inherit either.
            var service = StartService("buy.itunes.apple.com");
            try
            {
                Start();
                // These are nullable so that a callback that never ran stays null, and
                // Assert.False then fails instead of passing.
                bool? paid = null, restored = null;
                VerifyReceipt.CallbackArgs check = null, down = null;

                ApplePay.Instance.Pay("com.example.coins", (receipt, ok) => paid = ok);
                ApplePay.Instance.RestorePay((goodId, ok) => restored = ok);
                VerifyReceipt.Run("receipt", r => check = r);
                AppleRate.Instance.RateApp(123);
                LocalPush.Instance.RegisterLocalNotification(60, "stamina full");
                LocalPush.Instance.CancelLocalNotification();
                // One second lets every callback come back before the service is stopped.
                Host.Wait(1);
                service.Stop();
                // The same receipt is checked again with the service down: down.error is set,
                // while the first check came back with error false and a nonzero status.
                VerifyReceipt.Run("receipt", r => down = r);
                Host.Wait(1);

                Assert.False(paid);
                Assert.False(restored);
                Assert.False(check.success);
                Assert.False(check.error);
                Assert.NotEqual(0, check.status);
                Assert.True(down.error);
                Assert.Contains("[ios] rateApp(123)", log.ToString());
                Assert.Contains("[ios] registerLocalNotification(60", log.ToString());
                Assert.Contains("[ios] cancelLocalNotification", log.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
                service.Stop();
                Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
            }
        }
    }
}
