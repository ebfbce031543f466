namespace Proto3
{
}

namespace MyCommon
{
}

namespace NetMessage
{
}

namespace UnitNet
{
}

namespace Newbie
{
}

namespace Bundles
{
}

namespace ProjectM
{
}

namespace JSONClass
{
}
