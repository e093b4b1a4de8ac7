/*
 * Stand-in for ServerCheck.dll, the native mail library that NetUtil calls when a server
 * does not answer; the real one can't be had here. Instead of a mail server, each call
 * appends one mail to the file ServerCheck.outbox in the current directory. The host
 * arrives as len Shift-JIS bytes and is written as it is.
 */
#include <stdio.h>

int SendMail(unsigned char *url, int len)
{
    FILE *f = fopen("ServerCheck.outbox", "ab");

    if (f == NULL)
        return -1;
    fputs("Subject: server may be down: ", f);
    fwrite(url, 1, len, f);
    fputs("\n\nNo answer to ping from ", f);
    fwrite(url, 1, len, f);
    fputs("\n\n", f);
    return fclose(f) == 0 ? 0 : -1;
}
