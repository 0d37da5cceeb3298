// Resource numbers of the P&ID tool catalog item names.
#ifndef ACPPASSETUIRESOURCE_H
#define ACPPASSETUIRESOURCE_H

#define IDS_PIP_GATEVALVE               1001
#define IDS_PIP_BALLVALVE               1002
#define IDS_PIP_CHECKVALVE              1003
#define IDS_PIP_CENTRIFUGALPUMP         1004
#define IDS_PIP_TANK                    1005
#define IDS_PLATEHEATEXCHANGER          1006
#define IDS_ISA_GATEVALVE               1101
#define IDS_ISA_CENTRIFUGALPUMP         1102
#define IDS_ISA_CONTROLVALVE            1103
#define IDS_ISO_GATEVALVE               1201
#define IDS_ISO_BALLVALVE               1202
#define IDS_ISO_CENTRIFUGALPUMP         1203
#define IDS_ISO_TANK                    1204
#define IDS_DIN_GATEVALVE               1301
#define IDS_DIN_CENTRIFUGALPUMP         1302
#define IDS_JIS-ISO_GATEVALVE           1401
#define IDS_JIS-ISO_BALLVALVE           1402

#endif
