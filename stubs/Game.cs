// Stand-in for the game's own types that the plug-in uses: players, their networking, props held
// by a player, the sign's text input, and the text chat. A sign keeps the text last written to it
// and which of its two methods wrote it; ServerSetText is server-only and does nothing on a client.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
    public static readonly List<PlayerCharacter> allPlayerCharacters = new List<PlayerCharacter>();
    public PlayerNetworking playerNetworking;
}

public class PlayerNetworking : NetworkBehaviour
{
    public string username;
    public string Networkusername { get { return username; } set { username = value; } }
}

public class Prop : MonoBehaviour
{
    public PlayerCharacter exclusiveHolder;
}

public class PeckEffectTextInput : NetworkBehaviour
{
    public string text = "";
    public string writtenBy = "";
    public void ServerSetText(string text, string author)
    {
        if (!NetworkServer.active) { System.Console.WriteLine("[Server] ServerSetText called on a client: ignored"); return; }
        this.text = text; writtenBy = nameof(ServerSetText);
    }
    public void CmdSendNewText(string text, string author) { this.text = text; writtenBy = nameof(CmdSendNewText); }
}

public class TextChatSource : MonoBehaviour
{
    public readonly List<TextChatMessage> messages = new List<TextChatMessage>();
    // Not inlined into its callers, so that a Harmony patch on it holds.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddMessage(TextChatMessage message) { messages.Add(message); }
}

public class TextChatMessage
{
    public string message;
    public PlayerCharacter sendingPlayer;
}
