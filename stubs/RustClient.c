/* Заглушка вместо игрового клиента RustClient.exe: работает, пока её не закроют
   (лаунчер завершает её при закрытии) или пока не нажат Enter. */
#include <stdio.h>

int main(void)
{
    int c;
    printf("RustClient: заглушка вместо игры. Enter - выход.\n");
    fflush(stdout);
    while ((c = getchar()) != '\n' && c != EOF)
    {
    }
    return 0;
}
