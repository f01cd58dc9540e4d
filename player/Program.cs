// Starts the Driver on the engine stand-in:
//   player <persistentDataPath> <streamingAssetsPath> <versionName> [--loaddll] [--no-update] [--sdk RESULT] [--timeout seconds]
// Exit code 0 only when the game started.
using UnityEngine;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: player <persistentDataPath> <streamingAssetsPath> <versionName> [--loaddll] [--no-update] [--sdk RESULT] [--timeout seconds]");
    return 2;
}
EngineHost.SetPaths(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
EngineHost.Version = args[2];
int timeoutArg = Array.IndexOf(args, "--timeout");
float timeout = timeoutArg > 0 ? float.Parse(args[timeoutArg + 1]) : 60f;
// --sdk RESULT: the SDK is on and answers checkAppVersion with RESULT (a CheckAppVersionResult name).
int sdkArg = Array.IndexOf(args, "--sdk");
if (sdkArg > 0)
{
    SDKProxy.instance.sdkEnabled = true;
    SDKProxy.instance.checkAppVersionResult = Enum.Parse<CheckAppVersionResult>(args[sdkArg + 1]);
}

var driver = DriverScene.Load(args.Contains("--loaddll"), !args.Contains("--no-update"));
bool started = DriverScene.Run(timeout);
Console.WriteLine("ProgInfo: " + driver.driverUIParent.GetComponentsInChildren<UnityEngine.UI.Text>().FirstOrDefault(x => x.name == "ProgInfo")?.text);
Console.WriteLine(started ? "Game started: UMain runs on the main camera, game code from " + (Global.assembly.Location == "" ? "the DLL bundle." : Global.assembly.Location) : EngineHost.QuitRequested ? "Quit." : "Timed out.");
return started ? 0 : 1;
