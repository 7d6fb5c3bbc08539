/* Part of the stand-ins for the bus: reads the slave file described in bus.h. */
#include <stdio.h>
#include <stdlib.h>
#include "bus.h"

int bus_read(bus_slave *list, int max)
{
    const char *path = getenv("ALMETRA_BUS");
    FILE *f;
    char line[1024];
    int count = 0;

    if (path == NULL || (f = fopen(path, "r")) == NULL)
        return 0;
    while (fgets(line, sizeof(line), f) != NULL)
    {
        bus_slave s;
        char *p = line, *end;
        int n, i;

        while (*p == ' ' || *p == '\t')
            p++;
        if (*p == '#' || *p == '\n' || *p == '\r' || *p == '\0')
            continue;
        for (i = 0; i < BUS_ITYPE; i++)
            s.v[i] = strtoul(p, &p, 0);
        if (sscanf(p, " %63s%n", s.name, &n) != 1)
            continue;
        p += n;
        for (i = BUS_ITYPE; i < BUS_FIELDS; i++)
        {
            s.v[i] = strtoul(p, &end, 0);
            if (end == p)
                break;
            p = end;
        }
        if (i < BUS_FIELDS)
            continue;
        if (list != NULL && count < max)
            list[count] = s;
        count++;
    }
    fclose(f);
    return count;
}
