using BLM21.Visual;

namespace BLM21.View
{
    public partial class PlayerCard : HLMPage
    {
    }
}
