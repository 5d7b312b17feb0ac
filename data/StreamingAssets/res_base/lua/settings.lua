-- Where InitNetwork (main.lua) points the client: the game server stand-in on this machine.
return {
    ip = "127.0.0.1",
    port = 29000,
    statusdIP = "127.0.0.1",
    statusdPort = 29001,
    username = "test",
    password = "test",
}
