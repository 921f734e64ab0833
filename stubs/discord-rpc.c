/* Заглушка вместо discord-rpc.dll от Discord: не связывается с Discord,
   а только печатает то, что ей передаёт лаунчер (см. DiscordRpc в App.xaml.cs). */
#include <stdio.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT
#endif

/* Первые два поля DiscordRpc.RichPresence; остальные заглушке не нужны */
typedef struct
{
    const char* state;
    const char* details;
} RichPresence;

EXPORT void Discord_Initialize(const char* applicationId, void* handlers, int autoRegister, const char* optionalSteamId)
{
    printf("Discord_Initialize: %s\n", applicationId);
    fflush(stdout);
}

EXPORT void Discord_UpdatePresence(const RichPresence* presence)
{
    printf("Discord_UpdatePresence: %s / %s\n", presence->state, presence->details);
    fflush(stdout);
}

EXPORT void Discord_RunCallbacks(void)
{
}

EXPORT void Discord_Shutdown(void)
{
}
