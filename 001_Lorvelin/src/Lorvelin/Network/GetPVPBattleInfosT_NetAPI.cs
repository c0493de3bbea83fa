/*
 * Declares an empty class that derives from MonoSingleton with itself as the type argument.
 */
namespace Lorvelin.Network {
    public class GetPVPBattleInfosT_NetAPI : MonoSingleton<GetPVPBattleInfosT_NetAPI> {
    }
}
