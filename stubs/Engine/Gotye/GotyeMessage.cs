// Stand-in for the gotye chat SDK (not the real SDK): a text message. Date is unix seconds.
using System;

namespace gotye
{
    public class GotyeMessage
    {
        public GotyeUser Sender { get; private set; }
        public GotyeChatTarget Receiver { get; private set; }
        public long Date { get; private set; }
        public string Text { get; private set; }

        private GotyeMessage(GotyeUser sender, GotyeChatTarget receiver, string text)
        {
            Sender = sender;
            Receiver = receiver;
            Text = text;
            Date = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        // The sender is the user logged in now.
        public static GotyeMessage CreateTextMessage(GotyeChatTarget receiver, string text)
        {
            return new GotyeMessage(GotyeAPI.GetInstance().GetLoginUser(), receiver, text);
        }
    }
}
