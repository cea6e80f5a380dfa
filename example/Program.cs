// The start: does the loader's part (constructs TexasPlugin and calls Load) and the game's part (one
// player per name, each holding a sign; the chat; the frames), then reads commands from standard
// input, one a line: "key F5", "click N", "chat <player> <message>". See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TexasHoldemMod;
using UnityEngine;

public static class Table
{
    public static readonly List<PeckEffectTextInput> Signs = new List<PeckEffectTextInput>();
    public static TextChatSource Chat;

    /// <summary>One player per name, each holding a sign; the first is the local player. Then the plug-in loads.</summary>
    public static void Start(IEnumerable<string> names, bool client)
    {
        foreach (string name in names)
        {
            var player = new GameObject(name).AddComponent<PlayerCharacter>();
            player.playerNetworking = player.gameObject.AddComponent<PlayerNetworking>();
            player.playerNetworking.username = name;
            player.playerNetworking.isLocalPlayer = PlayerCharacter.allPlayerCharacters.Count == 0;
            PlayerCharacter.allPlayerCharacters.Add(player);
            var sign = new GameObject("SignProp(Clone)");
            sign.AddComponent<Prop>().exclusiveHolder = player;
            Signs.Add(sign.AddComponent<PeckEffectTextInput>());
        }
        Chat = new GameObject("TextChat").AddComponent<TextChatSource>();
        NetworkServer.active = !client;
        new TexasPlugin().Load();
    }

    public static PlayerCharacter Player(string name)
    {
        return PlayerCharacter.allPlayerCharacters.FirstOrDefault(p => p.playerNetworking.username == name);
    }

    static void Main(string[] args)
    {
        Start(args.Where(a => a != "--client"), args.Contains("--client"));
        var shown = Signs.Select(s => s.text).ToList();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3);
            List<(string Kind, string Text)> controls;
            if (words[0] == "key" && words.Length > 1) controls = Frame.Run(Enum.Parse<KeyCode>(words[1], true));
            else if (words[0] == "click" && words.Length > 1) controls = Frame.Run(click: int.Parse(words[1]));
            else if (words[0] == "chat" && words.Length > 2)
            {
                Chat.AddMessage(new TextChatMessage { message = words[2], sendingPlayer = Player(words[1]) });
                controls = Frame.Run();
            }
            else { Console.WriteLine("commands: key <KeyCode> | click <N> | chat <player> <message>"); continue; }
            for (int i = 0; i < controls.Count; i++) Console.WriteLine("  " + i + ". [" + controls[i].Kind + "] " + controls[i].Text);
            for (int i = 0; i < Signs.Count; i++)
            {
                if (Signs[i].text == shown[i]) continue;
                shown[i] = Signs[i].text;
                string holder = Signs[i].GetComponent<Prop>().exclusiveHolder.playerNetworking.username;
                Console.WriteLine("sign of " + holder + " (" + Signs[i].writtenBy + "):\n    " + shown[i].TrimEnd().Replace("\n", "\n    "));
            }
        }
    }
}
