// Stand-in for the native AngelicaMobile library: the path finder, over a text grid map.
/*
 * Map format (the stand-in's own): "map/<sceneId>.txt", found through the file layer (packages,
 * base dir, backup dir). First line "W H": the map's width and height in world units (integers).
 * Then one line per row of cells, the top row (at z = H) first, one character per column:
 * '.' walkable, '#' red (never walkable), 'b' blue (walkable only for FindPath4Owner); any other
 * character blocks too. Cells are 0.6666667 units square: round(W / 0.6666667) columns and
 * round(H / 0.6666667) rows (even W and H make this exact); longer rows are cut, a short or
 * missing row fails the load. Cell id = row * columns + column, columns from x = 0, rows from
 * z = H downwards. Walls and doors block the edge between their two cells (doors while closed);
 * items, boards and mines get ids only.
 */
#include "am.h"
#include <algorithm>
#include <cmath>
#include <cstring>
#include <map>
#include <queue>
#include <sstream>
#include <vector>

struct Pos2D
{
    float x, z;
};

struct MapWallPos
{
    int32_t from, to;
};

typedef void (*CopyPathData)(const Pos2D* points, int32_t count);

namespace
{
const double kCell = 0.6666667f;

struct Wall
{
    int32_t a, b;
    bool door, open;
};

struct Map
{
    bool loaded = false;
    int w = 0, h = 0, cols = 0, rows = 0;
    std::string cells;
};

Map g_map;
std::map<int32_t, Wall> g_walls;
int32_t g_nextId = 1;
std::vector<int32_t> g_red, g_blueRed;
int32_t g_noCells;

int32_t Id(int r, int c)
{
    return g_map.loaded && r >= 0 && c >= 0 && r < g_map.rows && c < g_map.cols ? r * g_map.cols + c : -1;
}

int32_t CellAt(double x, double z, int& r, int& c)
{
    c = (int)std::floor(x / kCell);
    r = (int)std::floor((g_map.h - z) / kCell);
    return Id(r, c);
}

bool Walkable(int32_t id, bool owner)
{
    return id >= 0 && (g_map.cells[id] == '.' || (owner && g_map.cells[id] == 'b'));
}

bool EdgeBlocked(int32_t a, int32_t b)
{
    for (const auto& w : g_walls)
        if (!(w.second.door && w.second.open) && ((w.second.a == a && w.second.b == b) || (w.second.a == b && w.second.b == a)))
            return true;
    return false;
}

// Whether a body of this radius at (x, z) stands on walkable cells only; else r, c: a blocking cell.
bool FreeAt(double x, double z, bool owner, double radius, int& r, int& c)
{
    if (!Walkable(CellAt(x, z, r, c), owner))
        return false;
    double v = g_map.h - z;
    for (int rr = (int)std::floor((v - radius) / kCell); rr <= (int)std::floor((v + radius) / kCell); ++rr)
    {
        for (int cc = (int)std::floor((x - radius) / kCell); cc <= (int)std::floor((x + radius) / kCell); ++cc)
        {
            double dx = std::fmax(0, std::fmax(cc * kCell - x, x - (cc + 1) * kCell));
            double dv = std::fmax(0, std::fmax(rr * kCell - v, v - (rr + 1) * kCell));
            if (dx * dx + dv * dv <= radius * radius && !Walkable(Id(rr, cc), owner))
            {
                r = rr;
                c = cc;
                return false;
            }
        }
    }
    return true;
}

// Walks a->b in steps of at most a quarter cell. False at the first blocked step, with stop the
// last free point (a if a itself is blocked) and r, c the cell that blocked.
bool Segment(Pos2D a, Pos2D b, bool owner, double radius, Pos2D& stop, int& r, int& c)
{
    stop = a;
    if (!FreeAt(a.x, a.z, owner, radius, r, c))
        return false;
    int pr, pc;
    int32_t prev = CellAt(a.x, a.z, pr, pc);
    double dx = b.x - a.x, dz = b.z - a.z;
    int steps = std::max(1, (int)std::ceil(std::sqrt(dx * dx + dz * dz) / (kCell / 4)));
    for (int i = 1; i <= steps; ++i)
    {
        double x = a.x + dx * i / steps, z = a.z + dz * i / steps;
        if (!FreeAt(x, z, owner, radius, r, c))
            return false;
        int32_t cur = CellAt(x, z, r, c);
        if (cur != prev && EdgeBlocked(prev, cur))
            return false;
        stop = {(float)x, (float)z};
        prev = cur;
    }
    return true;
}

bool Step(int32_t from, int32_t to, bool owner)
{
    return Walkable(to, owner) && !EdgeBlocked(from, to);
}

// 8-connected A* over cells, without cutting corners; the cells from s to t.
bool AStar(int32_t s, int32_t t, bool owner, std::vector<int32_t>& path)
{
    std::vector<double> g(g_map.cells.size(), 1e300);
    std::vector<int32_t> from(g_map.cells.size(), -1);
    typedef std::pair<double, int32_t> Entry;
    std::priority_queue<Entry, std::vector<Entry>, std::greater<Entry>> open;
    auto estimate = [&](int32_t id) {
        double dr = std::abs(id / g_map.cols - t / g_map.cols), dc = std::abs(id % g_map.cols - t % g_map.cols);
        return std::fmax(dr, dc) + (std::sqrt(2.0) - 1) * std::fmin(dr, dc);
    };
    g[s] = 0;
    open.push({estimate(s), s});
    while (!open.empty())
    {
        int32_t cur = open.top().second;
        open.pop();
        if (cur == t)
            break;
        int r = cur / g_map.cols, c = cur % g_map.cols;
        for (int dr = -1; dr <= 1; ++dr)
        {
            for (int dc = -1; dc <= 1; ++dc)
            {
                int32_t next = Id(r + dr, c + dc);
                if ((!dr && !dc) || !Step(cur, next, owner))
                    continue;
                if (dr && dc)
                {
                    int32_t o1 = Id(r, c + dc), o2 = Id(r + dr, c);
                    if (!Step(cur, o1, owner) || !Step(o1, next, owner) || !Step(cur, o2, owner) || !Step(o2, next, owner))
                        continue;
                }
                double cost = g[cur] + (dr && dc ? std::sqrt(2.0) : 1.0);
                if (cost < g[next])
                {
                    g[next] = cost;
                    from[next] = cur;
                    open.push({cost + estimate(next), next});
                }
            }
        }
    }
    if (s != t && from[t] < 0)
        return false;
    path.clear();
    for (int32_t id = t; id != s; id = from[id])
        path.insert(path.begin(), id);
    path.insert(path.begin(), s);
    return true;
}

// On success hands [src, turning points..., dest] to the callback during the call.
int32_t FindPath(Pos2D src, Pos2D dest, CopyPathData cb, bool owner)
{
    int r, c;
    int32_t s = CellAt(src.x, src.z, r, c), t = CellAt(dest.x, dest.z, r, c);
    std::vector<int32_t> cells;
    if (!cb || !Walkable(s, owner) || !Walkable(t, owner) || !AStar(s, t, owner, cells))
        return 0;
    std::vector<Pos2D> raw{src};
    for (size_t k = 1; k + 1 < cells.size(); ++k)
        raw.push_back({(float)((cells[k] % g_map.cols + 0.5) * kCell), (float)(g_map.h - (cells[k] / g_map.cols + 0.5) * kCell)});
    raw.push_back(dest);
    std::vector<Pos2D> path{src};
    Pos2D stop;
    for (size_t i = 0; i + 1 < raw.size();)
    {
        size_t j = raw.size() - 1;
        while (j > i + 1 && !Segment(raw[i], raw[j], owner, 0, stop, r, c))
            --j;
        path.push_back(raw[j]);
        i = j;
    }
    cb(path.data(), (int32_t)path.size());
    return 1;
}

void Cells(std::vector<int32_t>& list, const char* kinds, int32_t** ptr, int32_t* num)
{
    list.clear();
    for (size_t i = 0; g_map.loaded && i < g_map.cells.size(); ++i)
        if (strchr(kinds, g_map.cells[i]))
            list.push_back((int32_t)i);
    *ptr = list.empty() ? &g_noCells : list.data();
    *num = (int32_t)list.size();
}
}

AM_EXPORT int32_t API_PathFinder_InitMapDataPool(int32_t) { return 1; }

AM_EXPORT void API_PathFinder_ClearMapData()
{
    g_map = Map();
    g_walls.clear();
}

AM_EXPORT void API_PathFinder_Release()
{
    API_PathFinder_ClearMapData();
}

AM_EXPORT int32_t API_PathFinder_LoadMapData(int32_t sceneId)
{
    std::string text, line;
    if (!af_read("map/" + std::to_string(sceneId) + ".txt", text))
        return 0;
    std::istringstream in(text);
    Map m;
    if (!(in >> m.w >> m.h) || m.w <= 0 || m.h <= 0 || !std::getline(in, line))
        return 0;
    m.cols = (int)std::lround(m.w / kCell);
    m.rows = (int)std::lround(m.h / kCell);
    for (int r = 0; r < m.rows; ++r)
    {
        if (!std::getline(in, line) || (int)line.size() < m.cols)
            return 0;
        m.cells += line.substr(0, m.cols);
    }
    m.loaded = true;
    g_map = m;
    return 1;
}

AM_EXPORT int32_t API_PathFinder_GetReachablePos(Pos2D src, Pos2D dest, Pos2D* stop, Pos2D* stoplt, Pos2D* stoprb)
{
    int r, c;
    if (!g_map.loaded || Segment(src, dest, false, 0, *stop, r, c))
        return 1;
    *stoplt = {(float)(c * kCell), (float)(g_map.h - r * kCell)};
    *stoprb = {(float)((c + 1) * kCell), (float)(g_map.h - (r + 1) * kCell)};
    return 0;
}

AM_EXPORT int32_t API_PathFinder_GetReachablePos4Skill(Pos2D src, Pos2D dest, Pos2D, float radius)
{
    Pos2D stop;
    int r, c;
    return !g_map.loaded || Segment(src, dest, false, radius, stop, r, c);
}

AM_EXPORT int32_t API_PathFinder_FindPath(Pos2D src, Pos2D dest, CopyPathData cb)
{
    return FindPath(src, dest, cb, false);
}

AM_EXPORT int32_t API_PathFinder_FindPath4Owner(Pos2D src, Pos2D dest, CopyPathData cb)
{
    return FindPath(src, dest, cb, true);
}

AM_EXPORT int32_t API_PathFinder_GetCellId(Pos2D pos)
{
    int r, c;
    return CellAt(pos.x, pos.z, r, c);
}

// Without a map every cell counts as reachable.
AM_EXPORT int32_t API_PathFinder_IsCellReachable(int32_t cellId)
{
    return !g_map.loaded || Walkable(cellId, false);
}

AM_EXPORT int32_t API_PathFinder_GetMapWidth() { return g_map.w; }
AM_EXPORT int32_t API_PathFinder_GetMapHeight() { return g_map.h; }

// The lists stay valid until the next call or ReleaseMem; never NULL.
AM_EXPORT void API_PathFinder_GetAllRedCell(int32_t** ptr, int32_t* num) { Cells(g_red, "#", ptr, num); }
AM_EXPORT void API_PathFinder_GetAllBlueAndRedCell(int32_t** ptr, int32_t* num) { Cells(g_blueRed, "#b", ptr, num); }

AM_EXPORT void API_PathFinder_ReleaseMem()
{
    std::vector<int32_t>().swap(g_red);
    std::vector<int32_t>().swap(g_blueRed);
}

AM_EXPORT int32_t API_PathFinder_PlaceItem(int32_t, int32_t, int32_t) { return g_nextId++; }
AM_EXPORT int32_t API_PathFinder_PlaceBoard(int32_t, int32_t) { return g_nextId++; }
AM_EXPORT int32_t API_PathFinder_PlaceMine(int32_t, int32_t, int32_t) { return g_nextId++; }
AM_EXPORT void API_PathFinder_RemoveItem(int32_t) {}
AM_EXPORT void API_PathFinder_RemoveBoard(int32_t) {}
AM_EXPORT void API_PathFinder_RemoveMine(int32_t) {}

AM_EXPORT int32_t API_PathFinder_PlaceWall(MapWallPos pos, int32_t)
{
    g_walls[g_nextId] = {pos.from, pos.to, false, false};
    return g_nextId++;
}

AM_EXPORT int32_t API_PathFinder_PlaceDoor(MapWallPos pos, int32_t, int32_t open)
{
    g_walls[g_nextId] = {pos.from, pos.to, true, open != 0};
    return g_nextId++;
}

AM_EXPORT void API_PathFinder_RemoveWall(int32_t id) { g_walls.erase(id); }
AM_EXPORT void API_PathFinder_RemoveDoor(int32_t id) { g_walls.erase(id); }

AM_EXPORT void API_PathFinder_OpenDoor(int32_t id, int32_t open)
{
    auto found = g_walls.find(id);
    if (found != g_walls.end() && found->second.door)
        found->second.open = open != 0;
}
