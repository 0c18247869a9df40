/* Stand-in for the Windows DC locator in Netapi32.dll (Active Directory is not on this machine):
 * DsGetDcNameW and NetApiBufferFree as RealmDataGetting calls them. It knows the domains named in
 * the setting NETAPI32_DOMAINS ("FLAT=dns.name=guid;..."); any other name is ERROR_NO_SUCH_DOMAIN. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>

#define ERROR_SUCCESS 0
#define ERROR_NO_SUCH_DOMAIN 1355
#define DS_RETURN_FLAT_NAME 0x80000000u

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

typedef struct {
    uint16_t *DomainControllerName;
    uint16_t *DomainControllerAddress;
    uint32_t DomainControllerAddressType;
    GUID DomainGuid;
    uint16_t *DomainName;
    uint16_t *DnsForestName;
    uint32_t Flags;
    uint16_t *DcSiteName;
    uint16_t *ClientSiteName;
} DOMAIN_CONTROLLER_INFOW;

static void to_ascii(const uint16_t *in, char *out, size_t size)
{
    size_t i = 0;
    for (; in && in[i] && i + 1 < size; i++) out[i] = (char)in[i];
    out[i] = 0;
}

static uint16_t *put(uint16_t *at, const char *s)
{
    size_t i = 0;
    for (; s[i]; i++) at[i] = (uint16_t)(unsigned char)s[i];
    at[i] = 0;
    return at;
}

static int parse_guid(const char *s, GUID *g)
{
    unsigned int b[8];
    if (sscanf(s, "%8x-%4hx-%4hx-%2x%2x-%2x%2x%2x%2x%2x%2x", &g->d1, &g->d2, &g->d3,
               &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) != 11) return 0;
    for (int i = 0; i < 8; i++) g->d4[i] = (uint8_t)b[i];
    return 1;
}

int DsGetDcNameW(const uint16_t *computerName, const uint16_t *domainName, void *domainGuid,
                 const uint16_t *siteName, uint32_t flags, DOMAIN_CONTROLLER_INFOW **info)
{
    char wanted[256], entries[4096];
    const char *setting = getenv("NETAPI32_DOMAINS");
    *info = NULL;
    if (!setting || !domainName) return ERROR_NO_SUCH_DOMAIN;
    to_ascii(domainName, wanted, sizeof wanted);
    strncpy(entries, setting, sizeof entries - 1);
    entries[sizeof entries - 1] = 0;
    for (char *save = NULL, *entry = strtok_r(entries, ";", &save); entry; entry = strtok_r(NULL, ";", &save)) {
        char *flat = entry, *dns = strchr(flat, '='), *guid;
        if (!dns) continue;
        *dns++ = 0;
        if (!(guid = strchr(dns, '='))) continue;
        *guid++ = 0;
        if (strcasecmp(wanted, flat) != 0 && strcasecmp(wanted, dns) != 0) continue;
        DOMAIN_CONTROLLER_INFOW *result = calloc(1, sizeof *result + 2 * 2 * 256);
        uint16_t *text = (uint16_t *)(result + 1);
        if (!result || !parse_guid(guid, &result->DomainGuid)) { free(result); return ERROR_NO_SUCH_DOMAIN; }
        result->DomainName = put(text, (flags & DS_RETURN_FLAT_NAME) ? flat : dns);
        result->DnsForestName = put(text + 256, dns);
        *info = result;
        return ERROR_SUCCESS;
    }
    return ERROR_NO_SUCH_DOMAIN;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return ERROR_SUCCESS;
}
