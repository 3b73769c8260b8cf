// Stand-in for the product's native wrapper libraries that src/ names in its using lines. Of
// these, src/ only constructs CVEvExternalCppSharp.EvEventManaged; the others are empty.
namespace CVEvExternalCppSharp
{
    public class EvEventManaged
    {
    }
}

namespace AppMgrCppSharp { }
namespace CVXmlManagedMsgStandard { }
namespace CVXmlManagedMsgTaskMgrStandard { }
namespace CVMsgUtilsStd { }
