using UnityEngine;


namespace BladeII
{
}
