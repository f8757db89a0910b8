/*
 * Stand-in for the native helper maildemo.dll, which opens its own MAPI session beside Outlook's.
 * It cannot see the stand-in's XML stores, so GetFolderSize answers 0: the program then adds up
 * the item sizes itself.
 */

void InitializeMAPISession(const char *profile, const char *storename)
{
}

void EndMAPISession(void)
{
}

void GetFolderSize(const char *entryID, const char *flags, unsigned long long *size)
{
    *size = 0;
}
