/*
 * Singleton wrapper over two native functions linked into the iOS binary. One schedules a local
 * notification with a message after a delay, and the other cancels. The cancel call takes no
 * identifier, so it cannot pick out one notification.
 */
using System.Runtime.InteropServices;

namespace BelviNia.LANLANIA
{
    public class LocalPush : MonoSingleton<LocalPush>
    {
        [DllImport("__Internal")]
        static extern void registerLocalNotification(int notifyTime, string message);
        [DllImport("__Internal")]
        static extern void cancelLocalNotification();

        /// <summary>
        /// 指定的时间(秒）后在本地发送推送
        /// </summary>
        /// <param name="notifyTime"></param>
        /// <param name="message"></param>
        public void RegisterLocalNotification(int notifyTime, string message)
        {
            registerLocalNotification(notifyTime, message);
        }

        /// <summary>
        /// 取消本地推送
        /// </summary>
        public void CancelLocalNotification()
        {
            cancelLocalNotification();
        }


    }
}
