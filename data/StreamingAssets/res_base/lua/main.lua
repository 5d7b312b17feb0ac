-- Entry script, loaded by LuaClient.Init as lua/main.lua through the game's file layer.
-- The game's own Lua scripts are not in this repository. This is their plainest stand-in: it defines
-- each Lua function that the C# code calls by name, prints what it was given and returns what the
-- caller reads. It may also define Tick, LateTick and FixTick(deltaTime), which LuaClient calls every frame.

local settings = require("settings")

local function show(name, ...)
    local parts = {}
    for i = 1, select("#", ...) do
        local v = select(i, ...)
        if type(v) == "table" and v.x and v.y and v.z then
            v = "(" .. v.x .. ", " .. v.y .. ", " .. v.z .. ")"
        end
        parts[i] = tostring(v)
    end
    print("[lua] " .. name .. "(" .. table.concat(parts, ", ") .. ")")
end

NetworkCmdEventMgr = {}

function NetworkCmdEventMgr.ServerKickOut(reason)
    show("NetworkCmdEventMgr.ServerKickOut", reason)
end

function NetworkCmdEventMgr.ServerFunc(status)
    show("NetworkCmdEventMgr.ServerFunc", status)
end

function NetworkCmdEventMgr.Reload()
    show("NetworkCmdEventMgr.Reload")
end

-- self is nil; data holds the protocol's raw bytes.
function DeserializeAndProcessCommand(self, data)
    show("DeserializeAndProcessCommand", self, #data .. " bytes")
end

-- CGameSession.Init reads NetConnectionInfo right after this call.
function InitNetwork()
    show("InitNetwork")
    NetConnectionInfo = {
        ip = settings.ip,
        port = settings.port,
        statusdIP = settings.statusdIP,
        statusdPort = settings.statusdPort,
        username = settings.username,
        password = settings.password,
    }
end

RoleManager = {}

function RoleManager.OnRole3DReady(role, isNew)
    show("RoleManager.OnRole3DReady", role, isNew)
end

MiniMapManger = {}

function MiniMapManger.OnModel3DReady(entity)
    show("MiniMapManger.OnModel3DReady", entity)
end

MainPlayer = {}

function MainPlayer.MoveOffset(offset, speed)
    show("MainPlayer.MoveOffset", offset, speed)
end

function MainPlayer.MoveStop()
    show("MainPlayer.MoveStop")
end

-- BuildMap reads the first result as the build position: the point that was hit.
BuildPanel = {}

function BuildPanel.DealWithClick(target, point)
    show("BuildPanel.DealWithClick", target, point)
    return point
end

function BuildPanel.AutoBuild(target, point)
    show("BuildPanel.AutoBuild", target, point)
    return point
end

TimeOutPanel = {}

function TimeOutPanel.show(visible)
    show("TimeOutPanel.show", visible)
end

function TimeOutPanel.Reset()
    show("TimeOutPanel.Reset")
end

function API_ReloadDatapoolFinished(tabName)
    show("API_ReloadDatapoolFinished", tabName)
end
