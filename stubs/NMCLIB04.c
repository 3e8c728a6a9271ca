/* Stand-in for the NMCLIB04 library and the controller network that it drives, neither of which
 * can be had here; built into libNMCLIB04.so, which Mono loads for DllImport("NMCLIB04.dll").
 * It simulates the modules: NMCLIB04_MODULES gives their types, one digit a module, at addresses
 * 1, 2, ... (unset: "3", one stepper module at address 1). SimpleMsgBox writes its text as one
 * line to the file that NMCLIB04_MSGFILE names, else to standard output. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned char byte;

struct module
{
    byte type, stat, items, speed, acc;
    int pos, goal;
    byte lib_stat;  /* the library's copy of the last status packet */
    int lib_pos;
};

static struct module modules[256];
static int count;

int NmcInit(char *portname, unsigned int baudrate)
{
    const char *types = getenv("NMCLIB04_MODULES");
    count = 0;
    for (types = types ? types : "3"; *types && count < 255; types++)
        if (*types >= '0' && *types <= '9')
        {
            count++;
            memset(&modules[count], 0, sizeof modules[count]);
            modules[count].type = *types - '0';
        }
    return count;
}

void NmcShutdown(void)
{
    count = 0;
}

static struct module *find(byte addr)
{
    return addr >= 1 && addr <= count ? &modules[addr] : NULL;
}

byte NmcGetModType(byte addr)
{
    return find(addr) ? find(addr)->type : 0;
}

/* The module's answer to a command: its motion advances one step, and its status packet is read. */
static int packet(struct module *m)
{
    if (!m)
        return 0;
    if (m->stat & 0x01)
    {
        int step = m->speed ? m->speed : 1;
        if (abs(m->goal - m->pos) <= step)
        {
            m->pos = m->goal;
            m->stat &= ~0x01;
        }
        else
            m->pos += m->goal > m->pos ? step : -step;
    }
    m->lib_stat = m->stat;
    if (m->items & 0x01)
        m->lib_pos = m->pos;
    return 1;
}

int NmcNoOp(byte addr)
{
    return packet(find(addr));
}

int NmcDefineStatus(byte addr, byte statusitems)
{
    struct module *m = find(addr);
    if (m)
        m->items = statusitems;
    return packet(m);
}

byte NmcGetStat(byte addr)
{
    return find(addr) ? find(addr)->lib_stat : 0;
}

int StepGetPos(byte addr)
{
    return find(addr) ? find(addr)->lib_pos : 0;
}

int StepLoadTraj(byte addr, byte mode, int pos, byte speed, byte acc, float raw_speed)
{
    struct module *m = find(addr);
    if (m)
    {
        if (mode & 0x01)
            m->goal = pos;
        if (mode & 0x02)
            m->speed = speed;
        if (mode & 0x04)
            m->acc = acc;
        if (mode & 0x80)
            m->stat |= 0x01;
    }
    return packet(m);
}

int StepResetPos(byte addr)
{
    struct module *m = find(addr);
    if (m)
        m->pos = 0;
    return packet(m);
}

int StepStopMotor(byte addr, byte mode)
{
    struct module *m = find(addr);
    if (m)
        m->stat = (m->stat & ~0x05) | (mode & 0x01 ? 0x04 : 0);
    return packet(m);
}

int StepSetOutputs(byte addr, byte outbyte)
{
    return packet(find(addr));
}

int StepSetParam(byte addr, byte mode, byte minspeed, byte runcur, byte holdcur, byte thermlim)
{
    return packet(find(addr));
}

int SimpleMsgBox(char *msgstr)
{
    const char *name = getenv("NMCLIB04_MSGFILE");
    FILE *out = name ? fopen(name, "a") : stdout;
    fprintf(out, "%s\n", msgstr);
    if (out == stdout)
        fflush(out);
    else
        fclose(out);
    return 1;
}
