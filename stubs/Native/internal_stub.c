/* Stand-in for the iOS native functions the game reaches through [DllImport("__Internal")]
   (store purchase, restore, rating, local push). Pay answers unpaid, restore restores nothing. */
#include <stdio.h>
#include <stdint.h>

/* ApplePay.PayResultDelegate(string goodID, string receipt, bool flag): bool marshals as a 4-byte BOOL. */
typedef void (*PayResultCallback)(const char *goodID, const char *receipt, int32_t flag);
typedef void (*LogSink)(const char *line);

static LogSink sink;
static char line[1024];

/* Stand-in only: the loader hands over Console.WriteLine so the lines go where the game's log goes. */
void internal_stub_set_log(LogSink f) { sink = f; }

static void say(void)
{
    if (sink) sink(line);
    else { puts(line); fflush(stdout); }
}

void pay(const char *goodID, PayResultCallback callBack)
{
    snprintf(line, sizeof line, "[ios] pay(%s)", goodID ? goodID : "");
    say();
    if (callBack) callBack(goodID ? goodID : "", "", 0);
}

void restorePay(PayResultCallback callBack)
{
    snprintf(line, sizeof line, "[ios] restorePay()");
    say();
    if (callBack) callBack("", "", 0);
}

void rateApp(int32_t appid)
{
    snprintf(line, sizeof line, "[ios] rateApp(%d)", appid);
    say();
}

void registerLocalNotification(int32_t notifyTime, const char *message)
{
    snprintf(line, sizeof line, "[ios] registerLocalNotification(%d, %s)", notifyTime, message ? message : "");
    say();
}

void cancelLocalNotification(void)
{
    snprintf(line, sizeof line, "[ios] cancelLocalNotification()");
    say();
}
