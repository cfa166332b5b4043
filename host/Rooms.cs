public static partial class Scenes
{
    // ChatRefer's windows and log as objects of their own, so their fields (log and billboard
    // areas, the log's slider) are filled as a scene's would be; left to the stand-in's blank
    // filling they sit too deep and stay empty, and leaving a room page (PopupManager.ClosePopup
    // → ReturnToOriginWindow) fails on them.
    private static void ChatParts(ChatRefer chat)
    {
        chat.baseLog = Child<ChatLogBase>(chat.transform, "baseLog");
        chat.baseSignBoard = Child<ChatSignBoardBase>(chat.transform, "baseSignBoard");
        chat.chatSmall = Child<ChatSmall>(chat.transform, "chatSmall");
        chat.chatOrigin = Child<ChatOrigin>(chat.transform, "chatOrigin");
    }
}
