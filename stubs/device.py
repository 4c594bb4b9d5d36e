#!/usr/bin/env python3
"""Stand-in for the BLE network-processor device (not the device's firmware).

Plays the device at the device side of a pty pair: frames the HCI command packets of the byte
stream and answers with the events of the device's public vendor-specific HCI interface, computed
from each command and from its own state: address, GAP parameters, links, bonds, and a few
peripherals of its own with GATT servers (one with the reset service, two with an OAD target).
Usage: device.py PORT [options]; device.py --help lists the options.
"""
import argparse
import hashlib
import heapq
import os
import select
import struct
import sys
import termios
import time
import tty
import zlib

pk = struct.pack

SUCCESS, FAILURE, INVALIDPARAMETER = 0x00, 0x01, 0x02
NV_ITEM_UNINIT, NV_BAD_ITEM_LEN = 0x09, 0x0C
ALREADY_IN_MODE, INCORRECT_MODE, NOT_CONNECTED, NO_RESOURCES = 0x11, 0x12, 0x14, 0x15
BLE_TIMEOUT, LINK_ENCRYPTED, PROCEDURE_COMPLETE, USER_CANCELED, INVALID_PDU = 0x17, 0x19, 0x1A, 0x30, 0x40
HCI_UNKNOWN_CMD, HCI_UNKNOWN_CONN, HCI_KEY_MISSING, HCI_MEM_FULL = 0x01, 0x02, 0x06, 0x07
HCI_DISALLOWED, HCI_BAD_PARAMS = 0x0C, 0x12
SUPERVISION_TIMEOUT, LOCAL_HOST = 0x08, 0x16
SMP_CONFIRM_FAILED, SMP_KEY_SIZE = 0x04, 0x06
(OAD_SUCCESS, OAD_CRC_ERR, OAD_FLASH_ERR, OAD_BUFFER_OFL, OAD_ALREADY_STARTED, OAD_NOT_STARTED,
 OAD_DL_NOT_COMPLETE, OAD_NO_RESOURCES, OAD_IMAGE_TOO_BIG, OAD_INCOMPATIBLE_IMAGE, OAD_INVALID_FILE,
 OAD_INCOMPATIBLE_FILE, OAD_AUTH_FAIL, OAD_NOT_SUPPORTED, OAD_DL_COMPLETE) = range(15)
MCUBOOT_MAGIC, OAD_HDR_LEN = 0x96F3B83D, 44
R, W, AUTH = 1, 2, 4
P_READ, P_WNR, P_WRITE, P_NOTIFY, P_IND = 0x02, 0x04, 0x08, 0x10, 0x20

ATT_NAMES = {0x01: 'ErrorRsp', 0x02: 'ExchangeMTUReq', 0x03: 'ExchangeMTURsp', 0x04: 'FindInfoReq',
             0x05: 'FindInfoRsp', 0x06: 'FindByTypeValueReq', 0x07: 'FindByTypeValueRsp',
             0x08: 'ReadByTypeReq', 0x09: 'ReadByTypeRsp', 0x0A: 'ReadReq', 0x0B: 'ReadRsp',
             0x0C: 'ReadBlobReq', 0x0D: 'ReadBlobRsp', 0x0E: 'ReadMultiReq', 0x0F: 'ReadMultiRsp',
             0x10: 'ReadByGrpTypeReq', 0x11: 'ReadByGrpTypeRsp', 0x12: 'WriteReq', 0x13: 'WriteRsp',
             0x16: 'PrepareWriteReq', 0x17: 'PrepareWriteRsp', 0x18: 'ExecuteWriteReq',
             0x19: 'ExecuteWriteRsp', 0x1B: 'HandleValueNotification', 0x1D: 'HandleValueIndication',
             0x1E: 'HandleValueConfirmation'}

NAMES = {
    0x0C03: 'HCI_Reset', 0x1003: 'HCI_ReadLocalSupportedFeatures', 0x1009: 'HCI_ReadBdAddr',
    0x1405: 'HCI_ReadRSSI', 0x2003: 'HCI_LEReadLocalSupportedFeatures', 0x200F: 'HCI_LEReadWhiteListSize',
    0x2010: 'HCI_LEClearWhiteList', 0x2011: 'HCI_LEAddDeviceToWhiteList',
    0x2012: 'HCI_LERemoveDeviceFromWhiteList', 0x2013: 'HCI_LEConnectionUpdate',
    0x2016: 'HCI_LEReadRemoteUsedFeatures', 0x201A: 'HCI_LELongTermKeyRequestedReply',
    0x201B: 'HCI_LELongTermKeyRequestedNegativeReply', 0x201D: 'HCI_LEReceiverTest',
    0x201E: 'HCI_LETransmitterTest', 0x201F: 'HCI_LETestEnd',
    0x2020: 'HCI_LERemoteConnectionParameterRequestReply',
    0x2021: 'HCI_LERemoteConnectionParameterRequestNegativeReply', 0x2022: 'HCI_LESetDataLength',
    0x202E: 'HCI_LESetResolvablePrivateAddressTimeout', 0x202F: 'HCI_LEReadMaxDataLength',
    0x2030: 'HCI_LEReadPhy', 0x2031: 'HCI_LESetDefaultPhy', 0x2032: 'HCI_LESetPhy',
    0x2033: 'HCI_LEEnhancedReceiverTest', 0x2034: 'HCI_LEEnhancedTransmitterTest',
    0x204B: 'HCI_LEReadTxPower', 0x204C: 'HCI_LEReadRfPathCompCmd', 0x204D: 'HCI_LEWriteRfPathCompCmd',
    0x204E: 'HCI_LESetPrivacyMode',
    0xFC00: 'HCIExt_SetRxGainCmd', 0xFC01: 'HCIExt_SetTxPowerCmd', 0xFC02: 'HCIExt_OnePktPerEvtCmd',
    0xFC03: 'HCIExt_ClkDivideOnHaltCmd', 0xFC04: 'HCIExt_DeclareNvUsageCmd', 0xFC05: 'HCIExt_DecryptCmd',
    0xFC06: 'HCIExt_SetLocalSupportedFeaturesCmd', 0xFC07: 'HCIExt_SetFastTxRespTimeCmd',
    0xFC08: 'HCIExt_ModemTestTxCmd', 0xFC09: 'HCIExt_ModemHopTestTxCmd', 0xFC0A: 'HCIExt_ModemTestRxCmd',
    0xFC0B: 'HCIExt_EndModemTestCmd', 0xFC0C: 'HCIExt_SetBDADDRCmd', 0xFC0D: 'HCIExt_SetSCACmd',
    0xFC0F: 'HCIExt_SetFreqTuneCmd', 0xFC10: 'HCIExt_SaveFreqTuneCmd', 0xFC11: 'HCIExt_SetMaxDtmTxPowerCmd',
    0xFC12: 'HCIExt_MapPmIoPortCmd', 0xFC13: 'HCIExt_DisconnectImmedCmd', 0xFC14: 'HCIExt_PacketErrorRateCmd',
    0xFC16: 'HCIExt_ExtendRfRangeCmd', 0xFC19: 'HCIExt_HaltDuringRfCmd',
    0xFC1A: 'HCIExt_SetPeripheralLatencyOverrideCmd', 0xFC1B: 'HCIExt_BuildRevisionCmd',
    0xFC1C: 'HCIExt_DelaySleepCmd', 0xFC1D: 'HCIExt_ResetSystemCmd', 0xFC1E: 'HCIExt_OverlappedProcessingCmd',
    0xFC1F: 'HCIExt_NumComplPktsLimitCmd', 0xFC21: 'HCIExt_SetMaxDataLengthCmd',
    0xFC24: 'HCIExt_SetDtmTxPktCntCmd', 0xFC27: 'HCIExt_EnhancedModemTestTxCmd',
    0xFC28: 'HCIExt_EnhancedModemHopTestTxCmd', 0xFC29: 'HCIExt_EnhancedModemTestRxCmd',
    0xFC2A: 'HCIExt_SetTxPowerDbmCmd', 0xFC2B: 'HCIExt_SetMaxDtmTxPowerDbmCmd',
    0xFC86: 'L2CAP_DisconnectReq', 0xFC8A: 'L2CAP_InfoReq', 0xFC92: 'L2CAP_ConnParamUpdateReq',
    0xFC94: 'L2CAP_ConnectReq', 0xFC95: 'L2CAP_ConnectRsp', 0xFC96: 'L2CAP_FlowCtrlCredit',
    0xFCF0: 'L2CAP_SendData', 0xFCF1: 'L2CAP_RegisterPsm', 0xFCF2: 'L2CAP_DeregisterPsm',
    0xFCF3: 'L2CAP_PsmInfo', 0xFCF4: 'L2CAP_PsmChannels', 0xFCF5: 'L2CAP_ChannelInfo',
    0xFD82: 'GATT_ExchangeMTU', 0xFD84: 'GATT_DiscAllCharDescs', 0xFD86: 'GATT_DiscPrimaryServiceByUUID',
    0xFD88: 'GATT_DiscCharsByUUID', 0xFD8A: 'GATT_ReadCharValue', 0xFD8C: 'GATT_ReadLongCharValue',
    0xFD8E: 'GATT_ReadMultiCharValues', 0xFD90: 'GATT_DiscAllPrimaryServices', 0xFD92: 'GATT_WriteCharValue',
    0xFD96: 'GATT_WriteLongCharValue', 0xFD9B: 'GATT_Notification', 0xFD9D: 'GATT_Indication',
    0xFDB0: 'GATT_FindIncludedServices', 0xFDB2: 'GATT_DiscAllChars', 0xFDB4: 'GATT_ReadUsingCharUUID',
    0xFDB6: 'GATT_WriteNoRsp', 0xFDB8: 'GATT_SignedWriteNoRsp', 0xFDBA: 'GATT_ReliableWrites',
    0xFDBC: 'GATT_ReadCharDesc', 0xFDBE: 'GATT_ReadLongCharDesc', 0xFDC0: 'GATT_WriteCharDesc',
    0xFDC2: 'GATT_WriteLongCharDesc', 0xFDFC: 'GATT_AddService', 0xFDFD: 'GATT_DelService',
    0xFDFE: 'GATT_AddAttribute',
    0xFE00: 'GAP_DeviceInit', 0xFE03: 'GAP_ConfigDeviceAddr', 0xFE04: 'GAP_DeviceDiscoveryRequest',
    0xFE05: 'GAP_DeviceDiscoveryCancel', 0xFE06: 'GAP_MakeDiscoverable', 0xFE07: 'GAP_UpdateAdvertisingData',
    0xFE08: 'GAP_EndDiscoverable', 0xFE09: 'GAP_EstablishLinkRequest', 0xFE0A: 'GAP_TerminateLinkRequest',
    0xFE0B: 'GAP_Authenticate', 0xFE0C: 'GAP_PasskeyUpdate', 0xFE0D: 'GAP_PeripheralSecurityRequest',
    0xFE0E: 'GAP_Signable', 0xFE0F: 'GAP_Bond', 0xFE10: 'GAP_TerminateAuth', 0xFE11: 'GAP_UpdateLinkParamReq',
    0xFE12: 'GAP_UpdateLinkParamReqReply', 0xFE13: 'GAP_RegisterConnEvent', 0xFE30: 'GAP_SetParamValue',
    0xFE31: 'GAP_GetParamValue', 0xFE32: 'GAP_ResolvePrivateAddr', 0xFE33: 'GAP_SetAdvToken',
    0xFE34: 'GAP_RemoveAdvToken', 0xFE35: 'GAP_UpdateAdvTokens', 0xFE36: 'GAPBondMgr_SetParameter',
    0xFE37: 'GAPBondMgr_GetParameter', 0xFE38: 'GAPBondMgr_ServiceChangeInd', 0xFE39: 'GAPBondMgr_Pair',
    0xFE3A: 'GAPBondMgr_FindAddr', 0xFE3B: 'GAPBondMgr_PasscodeRsp', 0xFE3C: 'GAP_Config_SetParameter',
    0xFE3D: 'GAP_SetPrivacyMode', 0xFE3E: 'GapAdv_create', 0xFE3F: 'GapAdv_enable', 0xFE40: 'GapAdv_disable',
    0xFE41: 'GapAdv_destroy', 0xFE42: 'GapAdv_setParam', 0xFE43: 'GapAdv_getParam', 0xFE44: 'GapAdv_loadData',
    0xFE45: 'GapAdv_setEventMask', 0xFE46: 'GapAdv_SetPeriodicAdvParams', 0xFE47: 'GapAdv_setPeriodicAdvData',
    0xFE48: 'GapAdv_SetPeriodicAdvEnable', 0xFE51: 'GapScan_enable', 0xFE52: 'GapScan_disable',
    0xFE53: 'GapScan_setPhyParams', 0xFE54: 'GapScan_getPhyParams', 0xFE55: 'GapScan_setParam',
    0xFE56: 'GapScan_getParam', 0xFE57: 'GapScan_setEventMask', 0xFE58: 'GapScan_getAdvReport',
    0xFE59: 'GapScan_PeriodicAdvCreateSync', 0xFE5A: 'GapScan_PeriodicAdvCreateSyncCancel',
    0xFE5B: 'GapScan_PeriodicAdvTerminateSync', 0xFE5C: 'GapScan_SetPeriodicAdvReceiveEnable',
    0xFE5D: 'GapScan_AddDeviceToPeriodicAdvList', 0xFE5E: 'GapScan_RemoveDeviceFromPeriodicAdvList',
    0xFE5F: 'GapScan_ReadPeriodicAdvListSize', 0xFE65: 'GapScan_ClearPeriodicAdvList',
    0xFE60: 'GapInit_setPhyParam', 0xFE61: 'GapInit_getPhyParam', 0xFE62: 'GapInit_connect',
    0xFE63: 'GapInit_connectWl', 0xFE64: 'GapInit_cancelConnect', 0xFE76: 'SM_RegisterTask',
    0xFE77: 'SM_GetEccKeys', 0xFE78: 'SM_GetDHKey', 0xFE79: 'SM_GetScConfirmOob',
    0xFE7A: 'GAPBondMgr_SCGetLocalOOBParameters', 0xFE7B: 'GAPBondMgr_SCSetRemoteOOBParameters',
    0xFE81: 'UTIL_NVRead', 0xFE82: 'UTIL_NVWrite', 0xFE83: 'UTIL_ForceBoot',
}
NAMES.update({0xFD00 | k: 'ATT_' + v for k, v in ATT_NAMES.items()})
CS_OPS = {0x2013, 0x2016, 0x2032}

# Commands answered from their length and first fields only: name -> (length, max of first byte).
FIXED = {
    'HCIExt_SetRxGainCmd': (1, 1), 'HCIExt_SetTxPowerCmd': (1, None), 'HCIExt_OnePktPerEvtCmd': (1, 1),
    'HCIExt_ClkDivideOnHaltCmd': (1, 1), 'HCIExt_DeclareNvUsageCmd': (1, 1), 'HCIExt_SetFastTxRespTimeCmd': (1, 1),
    'HCIExt_SetSCACmd': (2, None), 'HCIExt_SetFreqTuneCmd': (1, 1), 'HCIExt_SaveFreqTuneCmd': (0, None),
    'HCIExt_SetMaxDtmTxPowerCmd': (1, None), 'HCIExt_MapPmIoPortCmd': (2, None), 'HCIExt_ExtendRfRangeCmd': (0, None),
    'HCIExt_HaltDuringRfCmd': (1, 1), 'HCIExt_SetPeripheralLatencyOverrideCmd': (1, 1),
    'HCIExt_DelaySleepCmd': (2, None), 'HCIExt_OverlappedProcessingCmd': (1, 1),
    'HCIExt_NumComplPktsLimitCmd': (2, None), 'HCIExt_SetDtmTxPktCntCmd': (2, None),
    'HCIExt_SetTxPowerDbmCmd': (2, None), 'HCIExt_SetMaxDtmTxPowerDbmCmd': (2, None),
    'GAP_UpdateAdvTokens': (0, None), 'GAP_Config_SetParameter': (17, 1), 'GAP_SetPrivacyMode': (8, 1),
    'SM_RegisterTask': (0, None), 'SM_GetEccKeys': (0, None), 'SM_GetDHKey': (96, None),
    'SM_GetScConfirmOob': (48, None), 'GAPBondMgr_SCGetLocalOOBParameters': (0, None),
    'GAPBondMgr_SCSetRemoteOOBParameters': (48, None),
}
# Commands whose first field is a connection handle that must be open.
CONN_FIXED = {'L2CAP_InfoReq': 4, 'L2CAP_ConnectRsp': 5, 'GAPBondMgr_ServiceChangeInd': 3, 'GAP_Signable': 23,
              'ATT_ErrorRsp': 6, 'ATT_ExchangeMTURsp': 4, 'ATT_WriteRsp': 2, 'ATT_ExecuteWriteRsp': 2,
              'ATT_HandleValueConfirmation': 2}
CONN_VAR = {'ATT_FindInfoRsp', 'ATT_FindByTypeValueRsp', 'ATT_ReadByTypeRsp', 'ATT_ReadRsp', 'ATT_ReadBlobRsp',
            'ATT_ReadMultiRsp', 'ATT_ReadByGrpTypeRsp', 'ATT_PrepareWriteRsp', 'ATT_HandleValueNotification',
            'GATT_Notification', 'GATT_Indication'}

GAP_DEFAULTS_BLE3 = {2: 10240, 3: 10240, 4: 10240, 5: 30000, 6: 32, 7: 48, 8: 160, 9: 160, 10: 2048, 11: 2048,
                     12: 2048, 13: 18, 14: 96, 15: 48, 16: 16, 17: 16, 18: 16, 19: 16, 21: 80, 22: 80, 23: 16,
                     24: 16, 25: 2000, 29: 15, 30: 1, 31: 1, 32: 30000, 33: 7, 34: 16, 36: 0x80}
GAP_DEFAULTS_BLE5 = {0: 30000, 1: 15, 2: 30000, 3: 7, 4: 16, 5: 0, 6: 1}
BOND_SIZES = {0x400: 1, 0x401: 2, 0x402: 1, 0x403: 1, 0x404: 1, 0x405: 16, 0x406: 1, 0x407: 1, 0x408: 4,
              0x409: 0, 0x40A: 1, 0x40B: 1, 0x40C: 1, 0x40D: 1, 0x40E: 1, 0x40F: 1, 0x410: 7, 0x411: 1,
              0x412: 1, 0x413: 96, 0x414: 1, 0x415: 32, 0x416: 1, 0x417: 32, 0x418: 1, 0x419: 0}
BOND_DEFAULTS = {0x400: 1, 0x401: 1000, 0x403: 0, 0x406: 1, 0x407: 0x77, 0x40C: 16, 0x40F: 2, 0x411: 1}
ADV_PARAM_SIZES = {0: 2, 1: 3, 2: 3, 3: 1, 4: 1, 5: 6, 6: 1, 7: 1, 8: 1, 9: 1, 0x0B: 1}
SCAN_PARAM_SIZES = {0: 2, 1: 1, 2: 1, 3: 2, 4: 1, 5: 1, 6: 1}


def u16(v):
    return pk('<H', v & 0xFFFF)


def u32(v):
    return pk('<I', v & 0xFFFFFFFF)


def addr_bytes(s):
    return bytes(reversed(bytes.fromhex(s.replace(':', ''))))


def addr_str(a):
    return ':'.join('%02X' % b for b in reversed(a))


def uuid(u):
    return u16(u) if isinstance(u, int) else u


def ti128(u):
    return bytes(7) + b'\xB0\x00\x40\x51\x04' + u16(u) + b'\x00\xF0'


# AES-128 (for HCIExt_DecryptCmd and private address resolution)
def _xt(a):
    return ((a << 1) ^ 0x1B) & 0xFF if a & 0x80 else a << 1


def _mul(a, b):
    r = 0
    while b:
        if b & 1:
            r ^= a
        a, b = _xt(a), b >> 1
    return r


def _sboxes():
    sbox, p, q = [0x63] * 256, 1, 1
    while True:
        p = (p ^ (p << 1) ^ (0x1B if p & 0x80 else 0)) & 0xFF
        for s in (1, 2, 4):
            q ^= q << s
        q &= 0xFF
        if q & 0x80:
            q ^= 0x09
        x = q
        for s in range(1, 5):
            x ^= ((q << s) | (q >> (8 - s))) & 0xFF
        sbox[p] = x ^ 0x63
        if p == 1:
            break
    inv = [0] * 256
    for i, v in enumerate(sbox):
        inv[v] = i
    return sbox, inv


SBOX, INV_SBOX = _sboxes()


def _keys(key):
    w, rcon = [list(key[i:i + 4]) for i in range(0, 16, 4)], 1
    for i in range(4, 44):
        t = list(w[i - 1])
        if i % 4 == 0:
            t = [SBOX[b] for b in t[1:] + t[:1]]
            t[0] ^= rcon
            rcon = _xt(rcon)
        w.append([a ^ b for a, b in zip(w[i - 4], t)])
    return [sum(w[4 * r:4 * r + 4], []) for r in range(11)]


def _mix(s, m):
    out = []
    for c in range(4):
        a = s[4 * c:4 * c + 4]
        out += [_mul(a[r], m[0]) ^ _mul(a[(r + 1) % 4], m[1]) ^ _mul(a[(r + 2) % 4], m[2]) ^
                _mul(a[(r + 3) % 4], m[3]) for r in range(4)]
    return out


def aes_encrypt(key, block):
    ks = _keys(key)
    s = [a ^ b for a, b in zip(block, ks[0])]
    for rnd in range(1, 11):
        s = [SBOX[b] for b in s]
        s = [s[(i + 4 * (i % 4)) % 16] for i in range(16)]
        if rnd < 10:
            s = _mix(s, (2, 3, 1, 1))
        s = [a ^ b for a, b in zip(s, ks[rnd])]
    return bytes(s)


def aes_decrypt(key, block):
    ks = _keys(key)
    s = [a ^ b for a, b in zip(block, ks[10])]
    for rnd in range(9, -1, -1):
        s = [INV_SBOX[b] for b in [s[(i - 4 * (i % 4)) % 16] for i in range(16)]]
        s = [a ^ b for a, b in zip(s, ks[rnd])]
        if rnd:
            s = _mix(s, (14, 11, 13, 9))
    return bytes(s)


class Bad(Exception):
    def __init__(self, status=None):
        Exception.__init__(self)
        self.status = status


class AttErr(Exception):
    def __init__(self, code, handle):
        Exception.__init__(self)
        self.code, self.handle = code, handle


class Reader:
    def __init__(self, b):
        self.b, self.i = bytes(b), 0

    def take(self, n):
        if n < 0 or self.i + n > len(self.b):
            raise Bad()
        self.i += n
        return self.b[self.i - n:self.i]

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u24(self):
        return int.from_bytes(self.take(3), 'little')

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def rest(self):
        return self.take(len(self.b) - self.i)

    def end(self):
        if self.i != len(self.b):
            raise Bad()


class Attr:
    def __init__(self, h, typ, value, perm, maxlen):
        self.h, self.type, self.value, self.perm = h, typ, bytearray(value), perm
        self.maxlen = len(value) if maxlen is None else maxlen
        self.end = h


class Oad:
    def __init__(self):
        self.state, self.meta, self.bs, self.count = 'idle', None, None, 1
        self.img, self.next, self.total = None, 0, 0


class Periph:
    """A peripheral of the stand-in's own, with its GATT server."""

    def __init__(self, addr, atype, name, flags, rssi, reset, oad, oad_auth):
        self.addr, self.atype, self.name, self.flags, self.rssi = addr_bytes(addr), atype, name, flags, rssi
        self.link, self.ready, self.oad = None, 0.0, Oad()
        self.version, self.img_type, self.img_num = bytes([0x01, 0x00, 0x01, 0x00]), 1, 0
        self.irk = hashlib.sha256(b'irk' + self.addr).digest()[:16]
        self.db, self.h = [], {}
        self.build(reset, oad, AUTH if oad_auth else 0)
        uuids = [0x180F, 0xFFF0] + ([0xFFC0] if oad else [])
        self.adv = bytes([2, 1, flags, 1 + 2 * len(uuids), 0x02]) + b''.join(u16(u) for u in uuids)
        self.scan_rsp = bytes([1 + len(name), 0x09]) + name.encode() + bytes([2, 0x0A, 0])

    def build(self, reset, oad, oad_perm):
        services = []

        def add(t, v, perm=R, maxlen=None):
            a = Attr(len(self.db) + 1, uuid(t), v, perm, maxlen)
            self.db.append(a)
            return a

        def service(u):
            services.append(add(0x2800, uuid(u)))

        def char(key, u, props, v, perm, maxlen=None, cccd=False, desc=None):
            add(0x2803, bytes([props]) + u16(len(self.db) + 2) + uuid(u))
            self.h[key] = add(u, v, perm, maxlen).h
            if cccd:
                add(0x2902, bytes(2), R | W, 2)
            if desc:
                add(0x2901, desc.encode())

        service(0x1800)
        char('name', 0x2A00, P_READ, self.name.encode(), R)
        char('appearance', 0x2A01, P_READ, u16(0x0000), R)
        char('ppcp', 0x2A04, P_READ, u16(80) + u16(800) + u16(0) + u16(1000), R)
        service(0x1801)
        char('changed', 0x2A05, P_IND, u16(1) + u16(0xFFFF), 0, cccd=True)
        service(0x180F)
        char('battery', 0x2A19, P_READ | P_NOTIFY, bytes([100]), R, cccd=True)
        service(0xFFF0)
        char('c1', 0xFFF1, P_READ | P_WRITE, bytes([1]), R | W, desc='Characteristic 1 (read and write)')
        char('c2', 0xFFF2, P_READ, bytes([2]), R, desc='Characteristic 2')
        char('c3', 0xFFF3, P_WRITE, bytes([3]), W, desc='Characteristic 3')
        char('c4', 0xFFF4, P_NOTIFY, bytes([4]), 0, cccd=True, desc='Characteristic 4')
        char('c5', 0xFFF5, P_READ, bytes([1, 2, 3, 4, 5]), R | AUTH, desc='Characteristic 5')
        if reset:
            service(ti128(0xFFD0))
            char('reset', ti128(0xFFD1), P_WRITE | P_WNR | P_NOTIFY, b'\0', W | oad_perm, 16, cccd=True)
        if oad:
            service(ti128(0xFFC0))
            props = P_WRITE | P_WNR | P_NOTIFY
            char('identify', ti128(0xFFC1), props, bytes(0), W | oad_perm, 32, True, 'Img Identify')
            char('block', ti128(0xFFC2), props, bytes(0), W | oad_perm, 248, True, 'Img Block')
            char('control', ti128(0xFFC5), props, bytes(0), W | oad_perm, 20, True, 'Img Control')
        for i, s in enumerate(services):
            s.end = services[i + 1].h - 1 if i + 1 < len(services) else len(self.db)


class Link:
    def __init__(self, h, p, interval, latency, timeout):
        self.h, self.p, self.interval, self.latency, self.timeout = h, p, interval, latency, timeout
        self.mtu, self.tx_phy, self.rx_phy, self.dl = 23, 1, 1, (27, 328, 27, 328)
        self.cccd, self.prep, self.pair = {}, [], None
        self.enc = self.auth = False
        self.t0 = time.time()


class Device:
    def __init__(self, opt):
        self.opt, self.fd, self.buf, self.out, self.sched, self.seq = opt, None, bytearray(), [], [], 0
        self.cancelled = set()
        self.public = self.addr = addr_bytes(opt.addr)
        self.bonds, self.nv, self.boot_until, self.ble3 = {}, {}, 0.0, False
        self.periphs = [Periph('B0:B1:13:2D:A1:01', 0, 'Stand-in Peripheral A', 0x06, -45, True, True, opt.oad_auth),
                        Periph('D8:4C:11:22:33:02', 1, 'Stand-in Peripheral B', 0x06, -58, False, True, opt.oad_auth),
                        Periph('B0:B1:13:2D:A1:03', 0, 'Stand-in Peripheral C', 0x05, -71, False, False, False)]
        self.reset_state()

    def reset_state(self):
        for l in getattr(self, 'links', {}).values():
            l.p.link = None
        for t in getattr(self, 'scan', None) and self.scan['timers'] or []:
            self.cancel(t)
        self.links, self.role, self.wl, self.scan, self.connecting, self.test = {}, 0, set(), None, None, None
        self.irk = self.csrk = bytes(16)
        self.gap3, self.gap5, self.bond = dict(GAP_DEFAULTS_BLE3), dict(GAP_DEFAULTS_BLE5), dict(BOND_DEFAULTS)
        self.initp = {(phy, i): v for phy in (1, 2, 4) for i, v in enumerate((16, 16, 80, 80, 0, 2000))}
        self.scanp = {0: u16(0x0FFF), 1: b'\x01', 2: b'\x00', 3: u16(0), 4: b'\x80', 5: b'\x04', 6: b'\x01'}
        self.scanphy = {1: (1, 0x0320, 0x0320), 4: (1, 0x0320, 0x0320)}
        self.scan_mask, self.reports = 0x00430000, []
        self.adv, self.tokens, self.advertising, self.psms, self.pal, self.sync = {}, {}, False, {}, set(), None
        self.le_features = bytes([0xFF, 0x09]) + bytes(6)
        self.maxdl, self.rfcomp, self.user_rev, self.local_services = (251, 2120, 251, 2120), (0, 0), 0, []

    # events
    def log(self, msg):
        if not self.opt.quiet:
            sys.stderr.write('%s %s\n' % (time.strftime('%H:%M:%S'), msg))
            sys.stderr.flush()

    def ev(self, code, params):
        self.out.append(bytes([0x04, code, len(params)]) + params)

    def vev(self, op, params):
        self.ev(0xFF, u16(op) + params)

    def cc(self, status, ret=b''):
        self.ev(0x0E, pk('<BHB', 1, self.op, status) + ret)

    def cs(self, status):
        self.ev(0x0F, pk('<BBH', status, 1, self.op))

    def meta(self, sub, params):
        self.ev(0x3E, bytes([sub]) + params)

    def att_ev(self, l, opcode, status, pdu=b''):
        self.vev(0x0500 | opcode, pk('<BHB', status, l.h, len(pdu)) + pdu)

    def att_err(self, l, req, e):
        self.att_ev(l, 0x01, SUCCESS, pk('<BHB', req, e.handle, e.code))

    def flush(self):
        for p in self.out:
            self.log('tx ' + p.hex(' '))
            try:
                os.write(self.fd, p)
            except OSError as e:
                self.log('write failed: %s' % e)
        self.out = []

    def later(self, dt, fn, *args):
        self.seq += 1
        heapq.heappush(self.sched, (time.time() + dt, self.seq, fn, args))
        return self.seq

    def cancel(self, tid):
        if tid:
            self.cancelled.add(tid)

    # framing and dispatch
    def feed(self, data):
        b = self.buf
        b += data
        while b:
            if b[0] == 0x01:
                if len(b) < 4 or len(b) < 4 + b[3]:
                    return
                op, n = struct.unpack_from('<HB', b, 1)
                pkt = bytes(b[4:4 + n])
                del b[:4 + n]
                self.command(op, pkt)
            elif b[0] == 0x02:
                if len(b) < 5 or len(b) < 5 + struct.unpack_from('<H', b, 3)[0]:
                    return
                n = 5 + struct.unpack_from('<H', b, 3)[0]
                self.log('rx ACL data ignored: ' + bytes(b[:n]).hex(' '))
                del b[:n]
            else:
                self.log('rx stray byte %02X dropped' % b[0])
                del b[0]

    def command(self, op, p):
        name = NAMES.get(op, '0x%04X' % op)
        self.log('rx %s %s' % (name, p.hex(' ')))
        if time.time() < self.boot_until:
            return
        self.op, self.out = op, []
        fn, r = getattr(self, 'h_' + name, None), Reader(p)
        if op < 0xFC00:
            try:
                if fn:
                    fn(r)
                else:
                    self.cc(HCI_UNKNOWN_CMD)
            except Bad as e:
                self.out = []
                (self.cs if op in CS_OPS else self.cc)(e.status or HCI_BAD_PARAMS)
        else:
            try:
                res = fn(r) if fn else self.generic(name, r)
            except Bad as e:
                self.out, res = [], e.status or (HCI_BAD_PARAMS if op < 0xFC80 else INVALIDPARAMETER)
            status, data = res if isinstance(res, tuple) else (res, b'')
            post, self.out = self.out, []
            if op < 0xFC80:
                self.vev(0x0400 | (op & 0x3FF), pk('<BH', status, op) + data)
            else:
                self.vev(0x067F, pk('<BHB', status, op, len(data)) + data)
            self.out += post
        self.flush()

    def generic(self, name, r):
        b = r.rest()
        if name in FIXED:
            n, mx = FIXED[name]
            if len(b) != n or (mx is not None and b[0] > mx):
                raise Bad()
        elif name in CONN_FIXED or name in CONN_VAR:
            if len(b) < 2 or (name in CONN_FIXED and len(b) != CONN_FIXED[name]):
                raise Bad()
            self.link(struct.unpack_from('<H', b)[0])
            if name == 'GATT_Indication':
                self.later(0.02, self.confirm, struct.unpack_from('<H', b)[0])
        elif name.startswith('0x'):
            return FAILURE
        return SUCCESS

    def link(self, h, status=NOT_CONNECTED):
        l = self.links.get(h)
        if not l:
            raise Bad(status)
        return l

    # HCI
    def h_HCI_Reset(self, r):
        r.end()
        for l in self.links.values():
            l.p.link = None
        for t in self.scan and self.scan['timers'] or []:
            self.cancel(t)
        self.links, self.wl, self.test, self.connecting, self.scan = {}, set(), None, None, None
        self.cc(SUCCESS)

    def h_HCI_ReadLocalSupportedFeatures(self, r):
        r.end()
        self.cc(SUCCESS, bytes([0, 0, 0, 0, 0x60, 0, 0, 0]))

    def h_HCI_ReadBdAddr(self, r):
        r.end()
        self.cc(SUCCESS, self.addr)

    def h_HCI_ReadRSSI(self, r):
        h = r.u16()
        r.end()
        l = self.links.get(h)
        rssi = l.p.rssi - int(time.time() - l.t0) % 3 if l else 127
        self.cc(SUCCESS if l else HCI_UNKNOWN_CONN, u16(h) + pk('<b', rssi))

    def h_HCI_LEReadLocalSupportedFeatures(self, r):
        r.end()
        self.cc(SUCCESS, self.le_features)

    def h_HCI_LEReadWhiteListSize(self, r):
        r.end()
        self.cc(SUCCESS, bytes([8]))

    def h_HCI_LEClearWhiteList(self, r):
        r.end()
        self.wl = set()
        self.cc(SUCCESS)

    def h_HCI_LEAddDeviceToWhiteList(self, r):
        t, a = r.u8(), r.take(6)
        r.end()
        if t > 1 and t != 0xFF:
            raise Bad()
        if (t, a) not in self.wl and len(self.wl) >= 8:
            return self.cc(HCI_MEM_FULL)
        self.wl.add((t, a))
        self.cc(SUCCESS)

    def h_HCI_LERemoveDeviceFromWhiteList(self, r):
        t, a = r.u8(), r.take(6)
        r.end()
        if t > 1 and t != 0xFF:
            raise Bad()
        self.wl.discard((t, a))
        self.cc(SUCCESS)

    def check_conn_params(self, imin, imax, lat, to):
        if not (6 <= imin <= imax <= 3200 and lat <= 499 and 10 <= to <= 3200 and to * 4 > (1 + lat) * imax):
            raise Bad()

    def h_HCI_LEConnectionUpdate(self, r):
        h, imin, imax, lat, to, _, _ = struct.unpack('<7H', r.take(14))
        r.end()
        self.check_conn_params(imin, imax, lat, to)
        l = self.link(h, HCI_UNKNOWN_CONN)
        self.cs(SUCCESS)
        self.later(0.03, self.param_update, l, imin, lat, to, True)

    def param_update(self, l, interval, lat, to, hci):
        if self.links.get(l.h) is not l:
            return
        l.interval, l.latency, l.timeout = interval, lat, to
        if hci:
            self.meta(0x03, pk('<BHHHH', SUCCESS, l.h, interval, lat, to))
        else:
            self.vev(0x0607, pk('<BHHHH', SUCCESS, l.h, interval, lat, to))

    def h_HCI_LEReadRemoteUsedFeatures(self, r):
        h = r.u16()
        r.end()
        l = self.link(h, HCI_UNKNOWN_CONN)
        self.cs(SUCCESS)
        self.later(0.03, lambda: self.links.get(h) is l and self.meta(0x04, pk('<BH', SUCCESS, h) +
                                                                   bytes([0xFF, 0x09]) + bytes(6)))

    def h_HCI_LELongTermKeyRequestedReply(self, r):
        h, _ = r.u16(), r.take(16)
        r.end()
        self.cc(HCI_DISALLOWED if h in self.links else HCI_UNKNOWN_CONN, u16(h))

    def h_HCI_LELongTermKeyRequestedNegativeReply(self, r):
        h = r.u16()
        r.end()
        self.cc(HCI_DISALLOWED if h in self.links else HCI_UNKNOWN_CONN, u16(h))

    def start_test(self, kind, ch, phy=1):
        if ch > 39 or not 1 <= phy <= 4:
            raise Bad()
        if self.test:
            return self.cc(HCI_DISALLOWED)
        self.test = kind
        self.cc(SUCCESS)

    def h_HCI_LEReceiverTest(self, r):
        ch = r.u8()
        r.end()
        self.start_test('rx', ch)

    def h_HCI_LETransmitterTest(self, r):
        ch, n, pattern = r.u8(), r.u8(), r.u8()
        r.end()
        if n > 37 or pattern > 7:
            raise Bad()
        self.start_test('tx', ch)

    def h_HCI_LEEnhancedReceiverTest(self, r):
        ch, phy, mod = r.u8(), r.u8(), r.u8()
        r.end()
        if phy > 3 or mod > 1:
            raise Bad()
        self.start_test('rx', ch, phy)

    def h_HCI_LEEnhancedTransmitterTest(self, r):
        ch, _, pattern, phy = r.u8(), r.u8(), r.u8(), r.u8()
        r.end()
        if pattern > 7:
            raise Bad()
        self.start_test('tx', ch, phy)

    def h_HCI_LETestEnd(self, r):
        r.end()
        if self.test not in ('rx', 'tx'):
            return self.cc(HCI_DISALLOWED, u16(0))
        self.test = None
        self.cc(SUCCESS, u16(0))

    def h_HCI_LERemoteConnectionParameterRequestReply(self, r):
        h = struct.unpack('<7H', r.take(14))[0]
        r.end()
        self.cc(HCI_DISALLOWED if h in self.links else HCI_UNKNOWN_CONN, u16(h))

    def h_HCI_LERemoteConnectionParameterRequestNegativeReply(self, r):
        h, _ = r.u16(), r.u8()
        r.end()
        self.cc(HCI_DISALLOWED if h in self.links else HCI_UNKNOWN_CONN, u16(h))

    def h_HCI_LESetDataLength(self, r):
        h, octets, t = r.u16(), r.u16(), r.u16()
        r.end()
        if not (27 <= octets <= 251 and 328 <= t <= 17040):
            return self.cc(HCI_BAD_PARAMS, u16(h))
        l = self.links.get(h)
        if not l:
            return self.cc(HCI_UNKNOWN_CONN, u16(h))
        self.cc(SUCCESS, u16(h))
        self.later(0.02, self.dl_change, l, min(octets, self.maxdl[0]), min(t, self.maxdl[1]))

    def dl_change(self, l, octets, t):
        if self.links.get(l.h) is l:
            l.dl = dl = (octets, t, 251, 2120)
            self.meta(0x07, u16(l.h) + pk('<4H', *dl))

    def h_HCI_LESetResolvablePrivateAddressTimeout(self, r):
        t = r.u16()
        r.end()
        if not 1 <= t <= 0xA1B8:
            raise Bad()
        self.cc(SUCCESS)

    def h_HCI_LEReadMaxDataLength(self, r):
        r.end()
        self.cc(SUCCESS, pk('<4H', *self.maxdl))

    def h_HCI_LEReadPhy(self, r):
        h = r.u16()
        r.end()
        l = self.links.get(h)
        self.cc(SUCCESS if l else HCI_UNKNOWN_CONN, u16(h) + bytes([l.tx_phy, l.rx_phy] if l else [0, 0]))

    @staticmethod
    def check_phys(allp, tx, rx):
        if allp > 3 or tx > 7 or rx > 7 or (not allp & 1 and not tx) or (not allp & 2 and not rx):
            raise Bad()

    def h_HCI_LESetDefaultPhy(self, r):
        allp, tx, rx = r.u8(), r.u8(), r.u8()
        r.end()
        self.check_phys(allp, tx, rx)
        self.cc(SUCCESS)

    def h_HCI_LESetPhy(self, r):
        h, allp, tx, rx, _ = r.u16(), r.u8(), r.u8(), r.u8(), r.u16()
        r.end()
        self.check_phys(allp, tx, rx)
        l = self.link(h, HCI_UNKNOWN_CONN)
        self.cs(SUCCESS)

        def pick(mask, cur):
            return cur if not mask else 2 if mask & 2 else 1 if mask & 1 else 3

        self.later(0.03, self.phy_update, l, pick(0 if allp & 1 else tx, l.tx_phy), pick(0 if allp & 2 else rx, l.rx_phy))

    def phy_update(self, l, tx, rx):
        if self.links.get(l.h) is l:
            l.tx_phy, l.rx_phy = tx, rx
            self.meta(0x0C, pk('<BHBB', SUCCESS, l.h, tx, rx))

    def h_HCI_LEReadTxPower(self, r):
        r.end()
        self.cc(SUCCESS, pk('<bb', -20, 5))

    def h_HCI_LEReadRfPathCompCmd(self, r):
        r.end()
        self.cc(SUCCESS, pk('<hh', *self.rfcomp))

    def h_HCI_LEWriteRfPathCompCmd(self, r):
        tx, rx = struct.unpack('<hh', r.take(4))
        r.end()
        if abs(tx) > 1280 or abs(rx) > 1280:
            raise Bad()
        self.rfcomp = (tx, rx)
        self.cc(SUCCESS)

    def h_HCI_LESetPrivacyMode(self, r):
        t, _, mode = r.u8(), r.take(6), r.u8()
        r.end()
        if t > 1 or mode > 1:
            raise Bad()
        self.cc(HCI_UNKNOWN_CONN)

    # HCI extension
    def h_HCIExt_DecryptCmd(self, r):
        key, data = r.take(16), r.take(16)
        r.end()
        return SUCCESS, aes_decrypt(key[::-1], data[::-1])[::-1]

    def h_HCIExt_SetLocalSupportedFeaturesCmd(self, r):
        self.le_features = r.take(8)
        r.end()
        return SUCCESS

    def modem(self, r, fmt, checks):
        v = struct.unpack(fmt, r.take(struct.calcsize(fmt)))
        r.end()
        if any(x > m for x, m in zip(v, checks)):
            raise Bad()
        if self.test:
            return HCI_DISALLOWED
        self.test = 'modem'
        return SUCCESS

    def h_HCIExt_ModemTestTxCmd(self, r):
        return self.modem(r, '<BB', (1, 39))

    def h_HCIExt_ModemHopTestTxCmd(self, r):
        return self.modem(r, '<', ())

    def h_HCIExt_ModemTestRxCmd(self, r):
        return self.modem(r, '<B', (39,))

    def h_HCIExt_EnhancedModemTestTxCmd(self, r):
        return self.modem(r, '<BBB', (1, 4, 39))

    def h_HCIExt_EnhancedModemHopTestTxCmd(self, r):
        return self.modem(r, '<BBB', (255, 7, 4))

    def h_HCIExt_EnhancedModemTestRxCmd(self, r):
        return self.modem(r, '<BB', (4, 39))

    def h_HCIExt_EndModemTestCmd(self, r):
        r.end()
        if self.test != 'modem':
            return HCI_DISALLOWED
        self.test = None
        return SUCCESS

    def h_HCIExt_SetBDADDRCmd(self, r):
        a = r.take(6)
        r.end()
        self.addr = self.public if a == b'\xFF' * 6 else a
        return SUCCESS

    def h_HCIExt_DisconnectImmedCmd(self, r):
        h = r.u16()
        r.end()
        l = self.link(h, HCI_UNKNOWN_CONN)
        self.later(0.01, self.drop, l, SUPERVISION_TIMEOUT)
        return SUCCESS

    def h_HCIExt_PacketErrorRateCmd(self, r):
        h, cmd = r.u16(), r.u8()
        r.end()
        if cmd > 1:
            raise Bad()
        l = self.link(h, HCI_UNKNOWN_CONN)
        if cmd == 0:
            l.t0 = time.time()
            return SUCCESS, bytes([cmd])
        events = int((time.time() - l.t0) / (l.interval * 0.00125))
        return SUCCESS, bytes([cmd]) + pk('<4H', min(events, 0xFFFF), 0, min(events, 0xFFFF), 0)

    def h_HCIExt_BuildRevisionCmd(self, r):
        mode, rev = r.u8(), r.u16()
        r.end()
        if mode > 1:
            raise Bad()
        if mode == 0:
            self.user_rev = rev
            return SUCCESS
        return SUCCESS, u16(self.user_rev) + u16(int.from_bytes(hashlib.sha256(self.public).digest()[:2], 'little'))

    def h_HCIExt_ResetSystemCmd(self, r):
        t = r.u8()
        r.end()
        if t > 1:
            raise Bad()
        self.later(0.05, self.reset_state)
        return SUCCESS

    def h_HCIExt_SetMaxDataLengthCmd(self, r):
        v = struct.unpack('<4H', r.take(8))
        r.end()
        if not (27 <= v[0] <= 251 and 27 <= v[2] <= 251 and 328 <= v[1] <= 17040 and 328 <= v[3] <= 17040):
            raise Bad()
        self.maxdl = v
        return SUCCESS

    # L2CAP
    def h_L2CAP_DisconnectReq(self, r):
        r.u16()
        r.end()
        return INVALIDPARAMETER

    def h_L2CAP_FlowCtrlCredit(self, r):
        r.u16(), r.u16()
        r.end()
        return INVALIDPARAMETER

    def h_L2CAP_SendData(self, r):
        r.u16()
        return INVALIDPARAMETER

    def h_L2CAP_ChannelInfo(self, r):
        r.u16()
        r.end()
        return INVALIDPARAMETER

    def h_L2CAP_ConnParamUpdateReq(self, r):
        h = r.u16()
        self.check_conn_params(*struct.unpack('<4H', r.take(8)))
        r.end()
        self.link(h)
        return INCORRECT_MODE

    def h_L2CAP_ConnectReq(self, r):
        h, psm, _ = r.u16(), r.u16(), r.u16()
        r.end()
        self.link(h)
        return SUCCESS if psm in self.psms else INVALIDPARAMETER

    def h_L2CAP_RegisterPsm(self, r):
        psm, mtu, credits, threshold, maxch, sec = struct.unpack('<4HBB', r.take(10))
        r.end()
        if not 1 <= psm <= 0xFF or mtu < 23 or sec > 1:
            raise Bad()
        if psm in self.psms:
            return FAILURE
        self.psms[psm] = pk('<4HB', mtu, mtu, credits, threshold, maxch)
        return SUCCESS

    def h_L2CAP_DeregisterPsm(self, r):
        psm = r.u16()
        r.end()
        return SUCCESS if self.psms.pop(psm, None) else INVALIDPARAMETER

    def h_L2CAP_PsmInfo(self, r):
        psm = r.u16()
        r.end()
        return (SUCCESS, self.psms[psm] + b'\0') if psm in self.psms else INVALIDPARAMETER

    def h_L2CAP_PsmChannels(self, r):
        psm = r.u16()
        r.end()
        return (SUCCESS, b'\0') if psm in self.psms else INVALIDPARAMETER

    # UTIL
    def h_UTIL_NVRead(self, r):
        nv, n = r.u8(), r.u8()
        r.end()
        if nv not in self.nv:
            return NV_ITEM_UNINIT
        if n != len(self.nv[nv]):
            return NV_BAD_ITEM_LEN
        return SUCCESS, self.nv[nv]

    def h_UTIL_NVWrite(self, r):
        nv, n = r.u8(), r.u8()
        data = r.rest()
        if len(data) != n or nv < 0x80:
            raise Bad()
        self.nv[nv] = data
        return SUCCESS

    def h_UTIL_ForceBoot(self, r):
        r.end()
        self.boot_until = time.time() + 5
        self.later(5, self.reset_state)
        return SUCCESS

    # GAP: device, parameters
    def h_GAP_DeviceInit(self, r):
        role = r.u8()
        if len(r.b) == 38:
            r.u8()
            irk, csrk = r.take(16), r.take(16)
            r.u32()
            addr, self.ble3 = self.addr, True
        else:
            mode, rnd = r.u8(), r.take(6)
            if mode > 3 or (mode in (1, 3) and (rnd[5] & 0xC0) != 0xC0):
                raise Bad()
            irk = csrk = bytes(16)
            addr, self.ble3 = (rnd if mode in (1, 3) else self.addr), False
        r.end()
        if not role or role & 0xF0:
            raise Bad()
        self.role = role
        self.irk = irk if any(irk) else hashlib.sha256(b'irk' + self.addr).digest()[:16]
        self.csrk = csrk if any(csrk) else hashlib.sha256(b'csrk' + self.addr).digest()[:16]
        self.later(0.05, lambda: self.vev(0x0600, pk('<B6sHB', SUCCESS, addr, 27 if self.ble3 else 251, 4 if self.ble3 else 5)
                                          + self.irk + self.csrk))
        return SUCCESS

    def h_GAP_ConfigDeviceAddr(self, r):
        t, a = r.u8(), r.take(6)
        r.end()
        if t > 3 or (t == 1 and (a[5] & 0xC0) != 0xC0):
            raise Bad()
        if t == 1:
            self.addr = a
        return SUCCESS

    def gap_params(self):
        return (self.gap3, 0x25) if self.ble3 else (self.gap5, 6)

    def h_GAP_SetParamValue(self, r):
        pid, v = r.u8(), r.u16()
        r.end()
        params, top = self.gap_params()
        if pid > top:
            raise Bad()
        params[pid] = v
        return SUCCESS

    def h_GAP_GetParamValue(self, r):
        pid = r.u8()
        r.end()
        params, top = self.gap_params()
        if pid > top:
            raise Bad()
        return SUCCESS, u16(params.get(pid, 0))

    def h_GAP_ResolvePrivateAddr(self, r):
        irk, a = r.take(16), r.take(6)
        r.end()
        if (a[5] & 0xC0) != 0x40:
            return FAILURE
        h = aes_encrypt(irk[::-1], bytes(13) + a[3:6][::-1])[13:][::-1]
        return SUCCESS if h == a[:3] else FAILURE

    def h_GAP_SetAdvToken(self, r):
        t, n = r.u8(), r.u8()
        d = r.rest()
        if n != len(d):
            raise Bad()
        if t in self.tokens:
            return INVALIDPARAMETER
        self.tokens[t] = d
        return SUCCESS

    def h_GAP_RemoveAdvToken(self, r):
        t = r.u8()
        r.end()
        return SUCCESS if self.tokens.pop(t, None) is not None else INVALIDPARAMETER

    def h_GAP_RegisterConnEvent(self, r):
        action, h, t = r.u8(), r.u16(), r.u8()
        r.end()
        if action > 1 or t > 2:
            raise Bad()
        if h != 0xFFFF:
            self.link(h)
        return SUCCESS

    # GAP: advertising (the stand-in as peripheral)
    def h_GAP_MakeDiscoverable(self, r):
        t, _, _, chmap, policy = r.u8(), r.u8(), r.take(6), r.u8(), r.u8()
        r.end()
        if t > 4 or not chmap or chmap > 7 or policy > 3:
            raise Bad()
        if not self.role & 0x05:
            return INCORRECT_MODE
        if self.advertising:
            return ALREADY_IN_MODE
        self.advertising = True
        self.later(0.02, lambda: self.vev(0x0603, bytes([SUCCESS])))
        return SUCCESS

    def h_GAP_UpdateAdvertisingData(self, r):
        t, n = r.u8(), r.u8()
        d = r.rest()
        if t > 1 or n != len(d) or n > 31:
            raise Bad()
        if not self.role & 0x05:
            return INCORRECT_MODE
        self.later(0.02, lambda: self.vev(0x0602, bytes([SUCCESS, t])))
        return SUCCESS

    def h_GAP_EndDiscoverable(self, r):
        r.end()
        if not self.advertising:
            return INCORRECT_MODE
        self.advertising = False
        self.later(0.02, lambda: self.vev(0x0604, bytes([SUCCESS])))
        return SUCCESS

    def adv_event(self, h, evt):
        if self.adv[h]['mask'] & evt:
            self.vev(0x0613, pk('<BI', SUCCESS, evt) + bytes([h]))

    def h_GapAdv_create(self, r):
        props, imin, imax, chmap = r.u16(), r.u24(), r.u24(), r.u8()
        ptype, paddr, policy, txp, p1, p2, sid = r.u8(), r.take(6), r.u8(), r.take(1), r.u8(), r.u8(), r.u8()
        r.end()
        if props > 0x7F or not 0x20 <= imin <= imax or not chmap or chmap > 7 or ptype > 1 or policy > 3 \
                or p1 not in (1, 3) or not 1 <= p2 <= 3 or sid > 15:
            raise Bad()
        if not self.role & 0x05:
            return INCORRECT_MODE
        free = [h for h in range(20) if h not in self.adv]
        if not free:
            return NO_RESOURCES
        h = free[0]
        self.adv[h] = {'mask': 0x93, 'on': False, 'params': {
            0: u16(props), 1: imin.to_bytes(3, 'little'), 2: imax.to_bytes(3, 'little'), 3: bytes([chmap]),
            4: bytes([ptype]), 5: paddr, 6: bytes([policy]), 7: txp, 8: bytes([p1]), 9: bytes([p2]), 0x0B: bytes([sid])}}
        return SUCCESS, bytes([h])

    def adv_set(self, r):
        h = r.u8()
        if h not in self.adv:
            raise Bad()
        return h, self.adv[h]

    def h_GapAdv_enable(self, r):
        h, a = self.adv_set(r)
        opt, _ = r.u8(), r.u16()
        r.end()
        if opt > 2:
            raise Bad()
        if a['on']:
            return ALREADY_IN_MODE
        a['on'] = True
        self.later(0.02, self.adv_event, h, 0x10)
        return SUCCESS

    def h_GapAdv_disable(self, r):
        h, a = self.adv_set(r)
        r.end()
        if not a['on']:
            return INCORRECT_MODE
        a['on'] = False
        self.later(0.02, self.adv_event, h, 0x80)
        return SUCCESS

    def h_GapAdv_destroy(self, r):
        h, a = self.adv_set(r)
        r.end()
        if a['on']:
            return INCORRECT_MODE
        del self.adv[h]
        return SUCCESS

    def h_GapAdv_setParam(self, r):
        h, a = self.adv_set(r)
        pid = r.u8()
        v = r.rest()
        if ADV_PARAM_SIZES.get(pid) != len(v):
            raise Bad()
        a['params'][pid] = v
        return SUCCESS

    def h_GapAdv_getParam(self, r):
        h, a = self.adv_set(r)
        pid = r.u8()
        r.end()
        if pid not in a['params']:
            raise Bad()
        return SUCCESS, a['params'][pid]

    def h_GapAdv_loadData(self, r):
        h, a = self.adv_set(r)
        t, n = r.u8(), r.u16()
        d = r.rest()
        if t > 1 or n != len(d):
            raise Bad()
        a['data%d' % t] = d
        return SUCCESS

    def h_GapAdv_setEventMask(self, r):
        h, a = self.adv_set(r)
        a['mask'] = r.u16()
        r.end()
        return SUCCESS

    def h_GapAdv_SetPeriodicAdvParams(self, r):
        h, a = self.adv_set(r)
        imin, imax, _ = r.u16(), r.u16(), r.u16()
        r.end()
        if not 6 <= imin <= imax:
            raise Bad()
        a['periodic'] = True
        return SUCCESS

    def h_GapAdv_setPeriodicAdvData(self, r):
        h, a = self.adv_set(r)
        op, n = r.u8(), r.u8()
        d = r.rest()
        if op > 3 or n != len(d):
            raise Bad()
        return SUCCESS if a.get('periodic') else INCORRECT_MODE

    def h_GapAdv_SetPeriodicAdvEnable(self, r):
        en = r.u8()
        h, a = self.adv_set(r)
        r.end()
        if en > 1:
            raise Bad()
        return SUCCESS if a.get('periodic') else INCORRECT_MODE

    # GAP: discovery
    def visible(self, p, mode, wl):
        seen = not p.link and p.ready <= time.time() and (not wl or (p.atype, p.addr) in self.wl)
        return seen and (mode in (3, 4) and (p.flags & 3 or mode == 4) or mode == 1 and p.flags & 3
                         or mode == 2 and p.flags & 1 or mode == 0 and not p.flags & 3)

    def start_scan(self, kind, ps, t, report, active):
        self.scan = {'kind': kind, 'found': [], 'timers': []}
        span = t or 1.0
        for i, p in enumerate(ps):
            self.scan['timers'].append(self.later(span * (i + 1) / (len(ps) + 1), report, p, active))

    def h_GAP_DeviceDiscoveryRequest(self, r):
        mode, active, wl = r.u8(), r.u8(), r.u8()
        r.end()
        if mode > 3 or active > 1 or wl > 1:
            raise Bad()
        if not self.role & 0x0A:
            return INCORRECT_MODE
        if self.scan:
            return ALREADY_IN_MODE
        t = min(self.gap3.get(3 if mode == 2 else 2, 0), self.opt.scan_ms) / 1000.0
        self.start_scan('gap', [p for p in self.periphs if self.visible(p, mode or 3, wl)], t, self.disc_report, active)
        self.scan['timers'].append(self.later(t, self.disc_done, SUCCESS))
        return SUCCESS

    def disc_report(self, p, active):
        self.scan['found'].append(p)
        for t, d in [(0x00, p.adv)] + ([(0x04, p.scan_rsp)] if active else []):
            self.vev(0x060D, pk('<BBB6sbB', SUCCESS, t, p.atype, p.addr, p.rssi, len(d)) + d)

    def disc_done(self, status):
        found = self.scan['found']
        for t in self.scan['timers']:
            self.cancel(t)
        self.scan = None
        self.vev(0x0601, bytes([status, len(found)]) + b''.join(bytes([0, p.atype]) + p.addr for p in found))

    def h_GAP_DeviceDiscoveryCancel(self, r):
        r.end()
        if not self.scan or self.scan['kind'] != 'gap':
            return INCORRECT_MODE
        self.disc_done(USER_CANCELED)
        return SUCCESS

    def scan_event(self, evt, data=b''):
        if self.scan_mask & evt:
            self.vev(0x0613, pk('<BI', SUCCESS, evt) + data)

    def h_GapScan_enable(self, r):
        _, dur, maxrec = r.u16(), r.u16(), r.u8()
        r.end()
        if not self.role & 0x0A:
            return INCORRECT_MODE
        if self.scan:
            return ALREADY_IN_MODE
        mode, wl = self.scanp[5][0], self.scanp[2][0] & 1
        active = self.scanphy[1][0] if self.scanp[1][0] & 1 else self.scanphy[4][0]
        t = min(dur * 10, self.opt.scan_ms) / 1000.0 if dur else None
        self.reports, self.maxrec = [], maxrec
        self.later(0.01, self.scan_event, 0x00010000)
        self.start_scan('ae', [p for p in self.periphs if self.visible(p, mode, wl)], t, self.scan_report, active)
        if t:
            self.scan['timers'].append(self.later(t, self.scan_end, 1))
        return SUCCESS

    def scan_report(self, p, active):
        self.scan['found'].append(p)
        for t, d in [(0x13, p.adv)] + ([(0x1B, p.scan_rsp)] if active else []):
            rpt = pk('<BB6sBBBbbB6sHH', t, p.atype, p.addr, 1, 0, 0xFF, 0x7F, p.rssi, 0xFF, bytes(6), 0, len(d)) + d
            if len(self.reports) < self.maxrec:
                self.reports.append(rpt)
            self.scan_event(0x00400000, rpt)

    def scan_end(self, reason):
        for t in self.scan['timers']:
            self.cancel(t)
        self.scan = None
        self.scan_event(0x00020000, bytes([reason, len(self.reports)]))

    def h_GapScan_disable(self, r):
        r.end()
        if not self.scan or self.scan['kind'] != 'ae':
            return INCORRECT_MODE
        self.scan_end(0)
        return SUCCESS

    def h_GapScan_setPhyParams(self, r):
        phys, t, iv, win = r.u8(), r.u8(), r.u16(), r.u16()
        r.end()
        if not phys or phys & ~5 or t > 1 or not 4 <= win <= iv:
            raise Bad()
        for phy in (1, 4):
            if phys & phy:
                self.scanphy[phy] = (t, iv, win)
        return SUCCESS

    def h_GapScan_getPhyParams(self, r):
        phy = r.u8()
        r.end()
        if phy not in self.scanphy:
            raise Bad()
        return SUCCESS, pk('<BHH', *self.scanphy[phy])

    def h_GapScan_setParam(self, r):
        pid = r.u8()
        v = r.rest()
        if SCAN_PARAM_SIZES.get(pid) != len(v):
            raise Bad()
        self.scanp[pid] = v
        return SUCCESS

    def h_GapScan_getParam(self, r):
        pid = r.u8()
        r.end()
        if pid == 7:
            return SUCCESS, bytes([len(self.reports)])
        if pid not in self.scanp:
            raise Bad()
        return SUCCESS, self.scanp[pid]

    def h_GapScan_setEventMask(self, r):
        self.scan_mask = r.u32()
        r.end()
        return SUCCESS

    def h_GapScan_getAdvReport(self, r):
        i = r.u8()
        r.end()
        if i >= len(self.reports):
            raise Bad()
        return SUCCESS, self.reports[i]

    def h_GapScan_PeriodicAdvCreateSync(self, r):
        sid, opts, t = r.u8(), r.u8(), r.u8()
        a, skip, to, _ = r.take(6), r.u16(), r.u16(), r.u8()
        r.end()
        if sid > 15 or opts > 3 or t > 1 or skip > 0x1F3 or not 10 <= to <= 0x4000:
            raise Bad()
        if self.sync:
            return ALREADY_IN_MODE
        self.sync = (t, a, sid)
        return SUCCESS

    def h_GapScan_PeriodicAdvCreateSyncCancel(self, r):
        r.end()
        if not self.sync:
            return INCORRECT_MODE
        self.sync = None
        return SUCCESS

    def h_GapScan_PeriodicAdvTerminateSync(self, r):
        r.u16()
        r.end()
        return INVALIDPARAMETER

    def h_GapScan_SetPeriodicAdvReceiveEnable(self, r):
        r.u16(), r.u8()
        r.end()
        return INVALIDPARAMETER

    def pal_entry(self, r):
        t, a, sid = r.u8(), r.take(6), r.u8()
        r.end()
        if t > 1 or sid > 15:
            raise Bad()
        return t, a, sid

    def h_GapScan_AddDeviceToPeriodicAdvList(self, r):
        e = self.pal_entry(r)
        if e not in self.pal and len(self.pal) >= 8:
            return NO_RESOURCES
        self.pal.add(e)
        return SUCCESS

    def h_GapScan_RemoveDeviceFromPeriodicAdvList(self, r):
        e = self.pal_entry(r)
        if e not in self.pal:
            return INVALIDPARAMETER
        self.pal.discard(e)
        return SUCCESS

    def h_GapScan_ReadPeriodicAdvListSize(self, r):
        r.end()
        return SUCCESS, bytes([8])

    def h_GapScan_ClearPeriodicAdvList(self, r):
        r.end()
        self.pal = set()
        return SUCCESS

    # GAP: links
    def h_GapInit_setPhyParam(self, r):
        phys, pid, v = r.u8(), r.u8(), r.u16()
        r.end()
        limits = {0: (4, 0x4000), 1: (4, 0x4000), 2: (6, 3200), 3: (6, 3200), 4: (0, 499), 5: (10, 3200)}
        if not phys or phys & ~7 or pid not in limits or not limits[pid][0] <= v <= limits[pid][1]:
            raise Bad()
        for phy in (1, 2, 4):
            if phys & phy:
                self.initp[(phy, pid)] = v
        return SUCCESS

    def h_GapInit_getPhyParam(self, r):
        phy, pid = r.u8(), r.u8()
        r.end()
        if (phy, pid) not in self.initp:
            raise Bad()
        return SUCCESS, u16(self.initp[(phy, pid)])

    def start_connect(self, addr, atype, params, timeout):
        if not self.role & 0x08:
            return INCORRECT_MODE
        if self.connecting:
            return ALREADY_IN_MODE
        imin, imax, lat, to = params
        if not (imin <= imax and to * 4 > (1 + lat) * imax):
            return INVALIDPARAMETER
        self.connecting = {'addr': addr, 'atype': atype, 'params': params, 'timer': None}
        if timeout:
            self.connecting['timer'] = self.later(timeout / 1000.0, self.connect_fail, BLE_TIMEOUT)
        self.later(0.05, self.try_connect)
        return SUCCESS

    def init_params(self, phys):
        if not phys or phys & ~7:
            raise Bad()
        phy = 1 if phys & 1 else 2 if phys & 2 else 4
        return tuple(self.initp[(phy, i)] for i in (2, 3, 4, 5))

    def h_GapInit_connect(self, r):
        t, a, phys, timeout = r.u8(), r.take(6), r.u8(), r.u16()
        r.end()
        if t > 3:
            raise Bad()
        return self.start_connect(a, t, self.init_params(phys), timeout)

    def h_GapInit_connectWl(self, r):
        phys, timeout = r.u8(), r.u16()
        r.end()
        return self.start_connect(None, 0, self.init_params(phys), timeout)

    def h_GapInit_cancelConnect(self, r):
        r.end()
        if not self.connecting:
            return INCORRECT_MODE
        self.connect_fail(USER_CANCELED)
        return SUCCESS

    def h_GAP_EstablishLinkRequest(self, r):
        hdc, wl, t, a = r.u8(), r.u8(), r.u8(), r.take(6)
        r.end()
        if hdc > 1 or wl > 1 or t > 3:
            raise Bad()
        g = self.gap3
        return self.start_connect(None if wl else a, t, (g[0x15], g[0x16], g.get(0x1A, 0), g[0x19]), 0)

    def try_connect(self):
        c = self.connecting
        if not c:
            return
        for p in self.periphs:
            public = c['atype'] == 0 or c['atype'] == 2 and not self.ble3
            if (p.atype, p.addr) in self.wl if c['addr'] is None else p.addr == c['addr'] and (p.atype == 0) == public:
                if p.link:
                    return
                if p.ready > time.time():
                    self.later(p.ready - time.time() + 0.05, self.try_connect)
                    return
                return self.establish(p, c)

    def establish(self, p, c):
        self.connecting = None
        self.cancel(c['timer'])
        free = [h for h in range(8) if h not in self.links]
        if not free:
            self.connecting = c
            return self.connect_fail(NO_RESOURCES)
        imin, _, lat, to = c['params']
        l = Link(free[0], p, imin, lat, to)
        self.links[l.h] = p.link = l
        self.vev(0x0605, pk('<BB6sHBHHHB', SUCCESS, p.atype, p.addr, l.h, 0x08, imin, lat, to, 0))
        self.later(0.02, self.dl_change, l, self.maxdl[0], self.maxdl[1])

    def connect_fail(self, status):
        c, self.connecting = self.connecting, None
        if c:
            self.cancel(c['timer'])
            self.vev(0x0605, pk('<BB6sHBHHHB', status, c['atype'], c['addr'] or bytes(6), 0xFFFF, 0x08, 0, 0, 0, 0))

    def drop(self, l, reason):
        if self.links.get(l.h) is not l:
            return
        del self.links[l.h]
        l.p.link = None
        if l.pair:
            self.cancel(l.pair.get('timer'))
        self.vev(0x0606, pk('<BHB', SUCCESS, l.h, reason))
        if self.connecting:
            self.later(0.1, self.try_connect)

    def h_GAP_TerminateLinkRequest(self, r):
        h, _ = r.u16(), r.u8()
        r.end()
        if h == 0xFFFE:
            if not self.connecting:
                return INCORRECT_MODE
            self.connect_fail(USER_CANCELED)
            return SUCCESS
        ls = list(self.links.values()) if h == 0xFFFF else [self.link(h)]
        if not ls:
            return NOT_CONNECTED
        for l in ls:
            self.later(0.02, self.drop, l, LOCAL_HOST)
        return SUCCESS

    def h_GAP_UpdateLinkParamReq(self, r):
        h, imin, imax, lat, to = struct.unpack('<5H', r.take(10))
        r.end()
        self.check_conn_params(imin, imax, lat, to)
        l = self.link(h)
        self.later(0.03, self.param_update, l, imin, lat, to, False)
        return SUCCESS

    def h_GAP_UpdateLinkParamReqReply(self, r):
        h = struct.unpack('<5H', r.take(10))[0]
        if r.u8() > 1:
            raise Bad()
        r.end()
        self.link(h)
        return INCORRECT_MODE

    def h_GAP_PeripheralSecurityRequest(self, r):
        h, _ = r.u16(), r.u8()
        r.end()
        self.link(h)
        return INCORRECT_MODE

    # GAP: pairing and bonds
    def start_pairing(self, l, io, auth_req, keysize):
        if l.pair:
            return ALREADY_IN_MODE
        mitm = bool(auth_req & 0x04) or not self.opt.no_mitm
        pio = self.opt.io_caps
        ui = None
        if mitm and io != 3 and pio != 'none':
            if pio == 'display' and io in (2, 4):
                ui = 'in'
            elif pio == 'keyboard' and io in (0, 1, 4):
                ui = 'out'
            elif pio == 'keyboard' and io == 2:
                ui = 'both'
        l.pair = {'ui': ui, 'state': 'passkey' if ui else 'confirm', 'bond': auth_req & 0x01,
                  'sc': auth_req & 0x08, 'size': keysize, 'timer': None}
        if ui:
            uin, uout = (1, 0) if ui == 'in' else (0, 1) if ui == 'out' else (1, 0)
            l.pair['timer'] = self.later(0.05, lambda: self.vev(0x060B, pk('<B6sHBBI', SUCCESS, l.p.addr, l.h, uin, uout, 0)))
        else:
            l.pair['timer'] = self.later(0.05, self.pair_done, l, SMP_KEY_SIZE if not 7 <= keysize <= 16 else SUCCESS, '')
        return SUCCESS

    def pair_done(self, l, status, key):
        pr, l.pair = l.pair, None
        if self.links.get(l.h) is not l or not pr:
            return
        state, rest = 0, bytes(28 + 28 + 24 + 21)
        if status == SUCCESS:
            size, k = pr['size'], hashlib.sha256(self.addr + l.p.addr + key.encode() + u32(len(self.bonds))).digest()
            ltk, div, rand = k[:size] + bytes(16 - size), k[16:18], k[18:26]
            csrk = hashlib.sha256(b'csrk' + k).digest()[:16]
            state = pr['bond'] | (0x04 if pr['ui'] else 0) | (pr['sc'] and 0x08)
            si = pk('<BB16s2s8s', 1, size, ltk, div, rand)
            rest = si + si + pk('<B16s6sB', 1, l.p.irk, l.p.addr, l.p.atype) + pk('<B16sI', 1, csrk, 0)
            l.enc, l.auth = True, bool(pr['ui'])
            if pr['bond']:
                self.bonds[(l.p.atype, l.p.addr)] = {'ltk': ltk, 'div': div, 'rand': rand, 'auth': l.auth}
        self.vev(0x060A, pk('<BHB', status, l.h, state) + rest)

    def h_GAP_Authenticate(self, r):
        h, io, _, _, _, _, _, _, _, _, _, _ = struct.unpack('<HBB16s16sB16sBB32s32s32s', r.take(151))
        auth_req, keysize, _ = r.u8(), r.u8(), r.u8()
        pr_enable = r.u8()
        r.take(5)
        r.end()
        if io > 4 or pr_enable > 1:
            raise Bad()
        return self.start_pairing(self.link(h), io, auth_req, keysize)

    def h_GAPBondMgr_Pair(self, r):
        h = r.u16()
        r.end()
        b = self.bond
        auth = b.get(0x406, 1) | (0x04 if b.get(0x402) else 0) | (0x08 if b.get(0x411, 1) else 0)
        return self.start_pairing(self.link(h), b.get(0x403, 0), auth, b.get(0x40C, 16))

    def passkey(self, h, key, status=SUCCESS):
        l = self.link(h)
        if not l.pair or l.pair['state'] != 'passkey':
            return INCORRECT_MODE
        l.pair['state'] = 'confirm'
        ok = l.pair['ui'] != 'in' or key == self.opt.passkey
        if status:
            self.later(0.05, self.pair_done, l, status, '')
        else:
            self.later(0.05, self.pair_done, l, SUCCESS if ok else SMP_CONFIRM_FAILED, key)
        return SUCCESS

    def h_GAP_PasskeyUpdate(self, r):
        h, key = r.u16(), r.take(6)
        r.end()
        if not all(0x30 <= c <= 0x39 for c in key):
            raise Bad()
        return self.passkey(h, key.decode())

    def h_GAPBondMgr_PasscodeRsp(self, r):
        h, status, code = r.u16(), r.u8(), r.u32()
        r.end()
        if code > 999999:
            raise Bad()
        return self.passkey(h, '%06d' % code, status)

    def h_GAP_TerminateAuth(self, r):
        h, _ = r.u16(), r.u8()
        r.end()
        l = self.link(h)
        if not l.pair:
            return INCORRECT_MODE
        self.cancel(l.pair['timer'])
        self.later(0.02, self.pair_done, l, USER_CANCELED, '')
        return SUCCESS

    def h_GAP_Bond(self, r):
        h, _, _, ltk, div, rand, size = struct.unpack('<HBB16s2s8sB', r.take(31))
        r.end()
        if not 7 <= size <= 16:
            raise Bad()
        l = self.link(h)
        b = self.bonds.get((l.p.atype, l.p.addr))
        ok = b and (b['ltk'], b['div'], b['rand']) == (ltk, div, rand)

        def done():
            if self.links.get(h) is l:
                if ok:
                    l.enc, l.auth = True, b['auth']
                self.vev(0x060E, pk('<BH', SUCCESS if ok else HCI_KEY_MISSING, h))
        self.later(0.05, done)
        return SUCCESS

    def h_GAPBondMgr_SetParameter(self, r):
        pid, n = r.u16(), r.u8()
        v = r.rest()
        if BOND_SIZES.get(pid) != n or len(v) != n or pid == 0x40E:
            raise Bad()
        if pid == 0x409:
            self.bonds = {}
        elif pid == 0x410:
            self.bonds.pop((v[6], v[:6]), None)
        elif pid != 0x419:
            self.bond[pid] = int.from_bytes(v, 'little') if n <= 4 else v
        return SUCCESS

    def h_GAPBondMgr_GetParameter(self, r):
        pid = r.u16()
        r.end()
        n = BOND_SIZES.get(pid)
        if not n or pid == 0x410:
            raise Bad()
        v = len(self.bonds) if pid == 0x40E else self.bond.get(pid, 0)
        return SUCCESS, v.to_bytes(n, 'little') if isinstance(v, int) else v

    def h_GAPBondMgr_FindAddr(self, r):
        a, t = r.take(6), r.u8()
        r.end()
        keys = list(self.bonds)
        return (SUCCESS, bytes([keys.index((t, a))])) if (t, a) in keys else FAILURE

    # GATT server of the NP itself
    def h_GATT_AddService(self, r):
        u, n, ks = r.u16(), r.u16(), r.u8()
        r.end()
        if u not in (0x2800, 0x2801) or not n or not 7 <= ks <= 16:
            raise Bad()
        self.local_services.append([0x8000 + 0x100 * len(self.local_services), n])
        return SUCCESS

    def h_GATT_AddAttribute(self, r):
        u = r.take(len(r.b) - 1)
        r.u8()
        if len(u) not in (2, 16):
            raise Bad()
        svc = self.local_services[-1] if self.local_services else None
        if not svc or not svc[1]:
            return INCORRECT_MODE
        svc[1] -= 1
        return SUCCESS

    def h_GATT_DelService(self, r):
        h = r.u16()
        r.end()
        svc = [s for s in self.local_services if s[0] == h]
        if not svc:
            return INVALIDPARAMETER
        self.local_services.remove(svc[0])
        return SUCCESS

    def confirm(self, h):
        l = self.links.get(h)
        if l:
            self.att_ev(l, 0x1E, SUCCESS)

    # ATT server of the peripherals
    @staticmethod
    def check_range(start, end):
        if not start or start > end:
            raise AttErr(0x01, start)

    @staticmethod
    def value(l, a):
        return u16(l.cccd.get(a.h, 0)) if a.type == u16(0x2902) else bytes(a.value)

    def attr(self, l, h):
        if not 1 <= h <= len(l.p.db):
            raise AttErr(0x01, h)
        return l.p.db[h - 1]

    @staticmethod
    def can(l, a, perm, code):
        if not a.perm & perm:
            raise AttErr(code, a.h)
        if a.perm & AUTH and not l.auth:
            raise AttErr(0x05, a.h)

    def srv_find_info(self, l, start, end):
        self.check_range(start, end)
        out, fmt = [], None
        for a in l.p.db[start - 1:end]:
            f = 1 if len(a.type) == 2 else 2
            fmt = fmt or f
            if f != fmt or 1 + (len(out) + 1) * (2 + len(a.type)) > l.mtu - 1:
                break
            out.append((a.h, u16(a.h) + a.type))
        if not out:
            raise AttErr(0x0A, start)
        return bytes([fmt]) + b''.join(e for _, e in out), out[-1][0]

    def srv_find_by_type(self, l, start, end, typ, val):
        self.check_range(start, end)
        out = []
        for a in l.p.db[start - 1:end]:
            if a.type == typ and bytes(a.value) == val:
                if (len(out) + 1) * 4 > l.mtu - 1:
                    break
                out.append((a.end, u16(a.h) + u16(a.end)))
        if not out:
            raise AttErr(0x0A, start)
        return b''.join(e for _, e in out), out[-1][0]

    def srv_read_by_type(self, l, start, end, typ, match=None):
        self.check_range(start, end)
        out, n = [], None
        for a in l.p.db[start - 1:end]:
            if a.type != typ:
                continue
            try:
                self.can(l, a, R, 0x02)
            except AttErr:
                if out:
                    break
                raise
            v = self.value(l, a)[:min(l.mtu - 4, 253)]
            n = n or 2 + len(v)
            if 2 + len(v) != n or 1 + (len(out) + 1) * n > l.mtu - 1:
                break
            out.append((a.h, u16(a.h) + v))
        if not out:
            raise AttErr(0x0A, start)
        return bytes([n]) + b''.join(e for _, e in out), out[-1][0]

    def srv_read_by_group(self, l, start, end, typ):
        self.check_range(start, end)
        if typ not in (u16(0x2800), u16(0x2801)):
            raise AttErr(0x10, start)
        out, n = [], None
        for a in l.p.db[start - 1:end]:
            if a.type == typ:
                n = n or 4 + len(a.value)
                if 4 + len(a.value) != n or 1 + (len(out) + 1) * n > l.mtu - 1:
                    break
                out.append((a.end, u16(a.h) + u16(a.end) + bytes(a.value)))
        if not out:
            raise AttErr(0x0A, start)
        return bytes([n]) + b''.join(e for _, e in out), out[-1][0]

    def srv_read(self, l, h, offset=0):
        a = self.attr(l, h)
        self.can(l, a, R, 0x02)
        v = self.value(l, a)
        if offset > len(v):
            raise AttErr(0x07, h)
        return v[offset:offset + l.mtu - 1]

    def check_write(self, l, a, v):
        self.can(l, a, W, 0x03)
        if len(v) > a.maxlen or (a.type == u16(0x2902) and len(v) != 2):
            raise AttErr(0x0D, a.h)

    def srv_write(self, l, h, v):
        a = self.attr(l, h)
        self.check_write(l, a, v)
        return self.apply(l, [(a, v)])

    def apply(self, l, writes):
        for a, v in writes:
            if a.type == u16(0x2902):
                l.cccd[a.h] = struct.unpack('<H', v)[0]
            else:
                a.value = bytearray(v)
        return [(a, bytes(v)) for a, v in writes]

    def srv_prepare(self, l, h, offset, v):
        a = self.attr(l, h)
        self.can(l, a, W, 0x03)
        if len(l.prep) >= 5:
            raise AttErr(0x09, h)
        l.prep.append((a, offset, bytes(v)))
        return True

    def srv_execute(self, l, flags):
        prep, l.prep = l.prep, []
        if not flags:
            return []
        values = {}
        for a, off, v in prep:
            cur = values.get(a.h, (a, self.value(l, a)))[1]
            if off > len(cur):
                raise AttErr(0x07, a.h)
            values[a.h] = (a, cur[:off] + v)
        for a, v in values.values():
            self.check_write(l, a, v)
        return self.apply(l, list(values.values()))

    def hooks(self, l, written):
        for a, v in written:
            fn = {l.p.h.get('c1'): self.c1_written, l.p.h.get('identify'): self.oad_identify,
                  l.p.h.get('block'): self.oad_block, l.p.h.get('control'): self.oad_control,
                  l.p.h.get('reset'): self.oad_reset}.get(a.h)
            if fn and self.links.get(l.h) is l:
                fn(l, v)

    def notify(self, l, h, v):
        if l.cccd.get(h + 1, 0) & 1 and self.links.get(l.h) is l:
            self.att_ev(l, 0x1B, SUCCESS, u16(h) + v[:l.mtu - 3])

    def c1_written(self, l, v):
        h = l.p.h['c4']
        l.p.db[h - 1].value = bytearray(v)
        self.notify(l, h, v)

    # ATT requests from the NP
    def att_run(self, l, req, rsp, call):
        try:
            res = call()
        except AttErr as e:
            self.att_err(l, req, e)
            return None
        if rsp is not None:
            self.att_ev(l, rsp, SUCCESS, res[0] if isinstance(res, tuple) else res)
        return res

    def h_ATT_ExchangeMTUReq(self, r):
        l, mtu = self.link(r.u16()), r.u16()
        r.end()
        l.mtu = max(23, min(mtu, 247))
        self.att_ev(l, 0x03, SUCCESS, u16(247))
        return SUCCESS

    def h_ATT_FindInfoReq(self, r):
        l, s, e = self.link(r.u16()), r.u16(), r.u16()
        r.end()
        self.att_run(l, 0x04, 0x05, lambda: self.srv_find_info(l, s, e))
        return SUCCESS

    def h_ATT_FindByTypeValueReq(self, r):
        l, s, e, t = self.link(r.u16()), r.u16(), r.u16(), r.take(2)
        v = r.rest()
        self.att_run(l, 0x06, 0x07, lambda: self.srv_find_by_type(l, s, e, t, v))
        return SUCCESS

    def h_ATT_ReadByTypeReq(self, r):
        l, s, e, t = self.link(r.u16()), r.u16(), r.u16(), r.rest()
        if len(t) not in (2, 16):
            raise Bad()
        self.att_run(l, 0x08, 0x09, lambda: self.srv_read_by_type(l, s, e, t))
        return SUCCESS

    def h_ATT_ReadReq(self, r):
        l, h = self.link(r.u16()), r.u16()
        r.end()
        self.att_run(l, 0x0A, 0x0B, lambda: self.srv_read(l, h))
        return SUCCESS

    def h_ATT_ReadBlobReq(self, r):
        l, h, off = self.link(r.u16()), r.u16(), r.u16()
        r.end()
        self.att_run(l, 0x0C, 0x0D, lambda: self.srv_read(l, h, off))
        return SUCCESS

    def read_multi(self, l, hs):
        return b''.join(self.srv_read(l, h) for h in hs)[:l.mtu - 1]

    def h_ATT_ReadMultiReq(self, r):
        l, b = self.link(r.u16()), r.rest()
        if len(b) < 4 or len(b) % 2:
            raise Bad()
        hs = struct.unpack('<%dH' % (len(b) // 2), b)
        self.att_run(l, 0x0E, 0x0F, lambda: self.read_multi(l, hs))
        return SUCCESS

    def h_ATT_ReadByGrpTypeReq(self, r):
        l, s, e, t = self.link(r.u16()), r.u16(), r.u16(), r.rest()
        if len(t) not in (2, 16):
            raise Bad()
        self.att_run(l, 0x10, 0x11, lambda: self.srv_read_by_group(l, s, e, t))
        return SUCCESS

    def h_ATT_WriteReq(self, r):
        l, sig, cmd, h, v = self.link(r.u16()), r.u8(), r.u8(), r.u16(), r.rest()
        if sig > 1 or cmd > 1:
            raise Bad()
        if cmd:
            try:
                self.hooks(l, self.srv_write(l, h, v))
            except AttErr:
                pass
            return SUCCESS
        written = self.att_run(l, 0x12, 0x13, lambda: (b'', self.srv_write(l, h, v)))
        if written:
            self.hooks(l, written[1])
        return SUCCESS

    def h_ATT_PrepareWriteReq(self, r):
        l, h, off, v = self.link(r.u16()), r.u16(), r.u16(), r.rest()
        if self.att_run(l, 0x16, None, lambda: self.srv_prepare(l, h, off, v)):
            self.att_ev(l, 0x17, SUCCESS, u16(h) + u16(off) + v)
        return SUCCESS

    def h_ATT_ExecuteWriteReq(self, r):
        l, flags = self.link(r.u16()), r.u8()
        r.end()
        if flags > 1:
            raise Bad()
        written = self.att_run(l, 0x18, 0x19, lambda: (b'', self.srv_execute(l, flags)))
        if written:
            self.hooks(l, written[1])
        return SUCCESS

    def h_ATT_HandleValueIndication(self, r):
        l = self.link(r.u16())
        if r.u8() > 1:
            raise Bad()
        r.u16()
        self.later(0.02, self.confirm, l.h)
        return SUCCESS

    # GATT procedures
    def procedure(self, l, req, rsp, step, start, end):
        first = True
        while start <= end:
            try:
                pdu, last = step(start, end)
            except AttErr as e:
                if first or e.code != 0x0A:
                    self.att_err(l, req, e)
                    return
                break
            if pdu is not None:
                self.att_ev(l, rsp, SUCCESS, pdu)
            first = False
            if last >= end:
                break
            start = last + 1
        self.att_ev(l, rsp, PROCEDURE_COMPLETE)

    def h_GATT_ExchangeMTU(self, r):
        return self.h_ATT_ExchangeMTUReq(r)

    def h_GATT_DiscAllPrimaryServices(self, r):
        l = self.link(r.u16())
        r.end()
        self.procedure(l, 0x10, 0x11, lambda s, e: self.srv_read_by_group(l, s, e, u16(0x2800)), 1, 0xFFFF)
        return SUCCESS

    def h_GATT_DiscPrimaryServiceByUUID(self, r):
        l, v = self.link(r.u16()), r.rest()
        if len(v) not in (2, 16):
            raise Bad()
        self.procedure(l, 0x06, 0x07, lambda s, e: self.srv_find_by_type(l, s, e, u16(0x2800), v), 1, 0xFFFF)
        return SUCCESS

    def handle_range(self, r):
        l, s, e = self.link(r.u16()), r.u16(), r.u16()
        if not s or s > e:
            raise Bad()
        return l, s, e

    def h_GATT_FindIncludedServices(self, r):
        l, s, e = self.handle_range(r)
        r.end()
        self.procedure(l, 0x08, 0x09, lambda s, e: self.srv_read_by_type(l, s, e, u16(0x2802)), s, e)
        return SUCCESS

    def h_GATT_DiscAllChars(self, r):
        l, s, e = self.handle_range(r)
        r.end()
        self.procedure(l, 0x08, 0x09, lambda s, e: self.srv_read_by_type(l, s, e, u16(0x2803)), s, e)
        return SUCCESS

    def h_GATT_DiscCharsByUUID(self, r):
        l, s, e = self.handle_range(r)
        u = r.rest()
        if len(u) not in (2, 16):
            raise Bad()

        def step(s, e):
            pdu, last = self.srv_read_by_type(l, s, e, u16(0x2803))
            n = pdu[0]
            hits = [pdu[i:i + n] for i in range(1, len(pdu), n) if pdu[i + 5:i + n] == u]
            return (bytes([n]) + b''.join(hits) if hits else None), last
        self.procedure(l, 0x08, 0x09, step, s, e)
        return SUCCESS

    def h_GATT_DiscAllCharDescs(self, r):
        l, s, e = self.handle_range(r)
        r.end()
        self.procedure(l, 0x04, 0x05, lambda s, e: self.srv_find_info(l, s, e), s, e)
        return SUCCESS

    def h_GATT_ReadCharValue(self, r):
        l, h = self.link(r.u16()), r.u16()
        r.end()
        self.att_run(l, 0x0A, 0x0B, lambda: self.srv_read(l, h))
        return SUCCESS

    h_GATT_ReadCharDesc = h_GATT_ReadCharValue

    def h_GATT_ReadUsingCharUUID(self, r):
        l, s, e = self.handle_range(r)
        u = r.rest()
        if len(u) not in (2, 16):
            raise Bad()
        if self.att_run(l, 0x08, 0x09, lambda: self.srv_read_by_type(l, s, e, u)):
            self.att_ev(l, 0x09, PROCEDURE_COMPLETE)
        return SUCCESS

    def h_GATT_ReadLongCharValue(self, r):
        l, h, off = self.link(r.u16()), r.u16(), r.u16()
        r.end()
        while True:
            chunk = self.att_run(l, 0x0C, None, lambda: self.srv_read(l, h, off))
            if chunk is None:
                return SUCCESS
            if chunk:
                self.att_ev(l, 0x0D, SUCCESS, chunk)
            off += len(chunk)
            if len(chunk) < l.mtu - 1:
                break
        self.att_ev(l, 0x0D, PROCEDURE_COMPLETE)
        return SUCCESS

    h_GATT_ReadLongCharDesc = h_GATT_ReadLongCharValue

    def h_GATT_ReadMultiCharValues(self, r):
        return self.h_ATT_ReadMultiReq(r)

    def h_GATT_WriteNoRsp(self, r):
        l, h, v = self.link(r.u16()), r.u16(), r.rest()
        if len(v) > l.mtu - 3:
            return INVALID_PDU
        try:
            self.hooks(l, self.srv_write(l, h, v))
        except AttErr:
            pass
        return SUCCESS

    def h_GATT_SignedWriteNoRsp(self, r):
        l = self.links.get(struct.unpack('<H', r.b[:2])[0]) if len(r.b) >= 2 else None
        if l and l.enc:
            return LINK_ENCRYPTED
        return self.h_GATT_WriteNoRsp(r)

    def h_GATT_WriteCharValue(self, r):
        l, h, v = self.link(r.u16()), r.u16(), r.rest()
        written = self.att_run(l, 0x12, 0x13, lambda: (b'', self.srv_write(l, h, v)))
        if written:
            self.hooks(l, written[1])
        return SUCCESS

    h_GATT_WriteCharDesc = h_GATT_WriteCharValue

    def long_write(self, l, parts):
        l.prep = []
        for h, off, v in parts:
            if self.att_run(l, 0x16, None, lambda: self.srv_prepare(l, h, off, v)) is None:
                l.prep = []
                return
            self.att_ev(l, 0x17, SUCCESS, u16(h) + u16(off) + v)
        try:
            written = self.srv_execute(l, 1)
        except AttErr as e:
            self.att_err(l, 0x18, e)
            return
        self.att_ev(l, 0x19, PROCEDURE_COMPLETE)
        self.hooks(l, written)

    def h_GATT_WriteLongCharValue(self, r):
        l, h, off, v = self.link(r.u16()), r.u16(), r.u16(), r.rest()
        n = l.mtu - 5
        self.long_write(l, [(h, off + i, v[i:i + n]) for i in range(0, max(len(v), 1), n)])
        return SUCCESS

    h_GATT_WriteLongCharDesc = h_GATT_WriteLongCharValue

    def h_GATT_ReliableWrites(self, r):
        l, count = self.link(r.u16()), r.u8()
        if not 1 <= count <= 5:
            raise Bad()
        parts = []
        for _ in range(count):
            n, h, off = r.u8(), r.u16(), r.u16()
            parts.append((h, off, r.take(n)))
        r.end()
        self.long_write(l, parts)
        return SUCCESS

    # OAD target
    def oad_reset(self, l, v):
        self.reboot(l.p, 0.3)

    def reboot(self, p, delay, version=None):
        def go():
            if p.link:
                self.drop(p.link, SUPERVISION_TIMEOUT)
            p.ready, p.oad = time.time() + self.opt.reboot_ms / 1000.0, Oad()
            if version:
                p.version = version
        self.later(delay, go)

    def oad_identify(self, l, v):
        o = l.p.oad
        status, meta = self.oad_check(v)
        if status == OAD_SUCCESS:
            o.state, o.meta, o.next = 'identified', meta, 0
        elif o.state != 'started':
            o.state, o.meta = 'idle', None
        self.notify(l, l.p.h['identify'], bytes([status]))

    def oad_check(self, v):
        if len(v) == 22:
            bim, meta, typ, length, ver = v[8], v[9], v[12], struct.unpack_from('<I', v, 14)[0], v[18:22]
            if bim != self.opt.bim_ver or meta != self.opt.meta_ver or typ > 7:
                return OAD_INCOMPATIBLE_IMAGE, None
            if length < OAD_HDR_LEN:
                return OAD_INVALID_FILE, None
            if length > self.opt.slot_size:
                return OAD_IMAGE_TOO_BIG, None
            return OAD_SUCCESS, {'kind': 'bim', 'len': length, 'ver': ver, 'type': typ, 'num': v[13],
                                 'id': v[:8], 'bim': bim, 'meta': meta}
        if len(v) == 32:
            magic, _, hdr, _, total, _, ver, _ = struct.unpack('<IIHHIIQI', v)
            if magic != MCUBOOT_MAGIC or total < 32 or total < hdr:
                return OAD_INVALID_FILE, None
            if total > self.opt.slot_size:
                return OAD_IMAGE_TOO_BIG, None
            return OAD_SUCCESS, {'kind': 'mcuboot', 'len': total, 'ver': u32(ver), 'type': 1, 'num': 0}
        return OAD_INVALID_FILE, None

    def oad_control(self, l, v):
        p, o = l.p, l.p.oad
        cmd = v[0] if v else 0
        n = {1: 1, 2: 2, 3: 1, 5: 1, 6: 1, 7: 1, 8: 1, 9: 1, 0x10: 1, 0x11: 2}.get(cmd)
        if cmd == 4 and len(v) in (1, 2, 5) or n == len(v):
            rsp = getattr(self, 'oad_cmd_%02x' % cmd)(l, p, o, v)
        else:
            rsp = bytes([cmd, OAD_NOT_SUPPORTED])
        self.notify(l, p.h['control'], rsp)

    def oad_cmd_01(self, l, p, o, v):
        if o.state != 'started':
            o.bs = max(l.mtu - 3, 20)
        return bytes([1]) + u16(o.bs)

    def oad_cmd_02(self, l, p, o, v):
        if not 1 <= v[1] <= 3:
            return bytes([2, OAD_NO_RESOURCES])
        o.count = v[1]
        return bytes([2, OAD_SUCCESS])

    def oad_cmd_03(self, l, p, o, v):
        if o.state != 'identified':
            return bytes([0x12, OAD_ALREADY_STARTED if o.state == 'started' else OAD_NOT_STARTED]) + u32(o.next)
        o.bs = o.bs or max(l.mtu - 3, 20)
        o.img, o.next, o.state = bytearray(), 0, 'started'
        o.total = -(-o.meta['len'] // (o.bs - 4))
        return bytes([3]) + u32(0)

    def oad_cmd_04(self, l, p, o, v):
        if o.state != 'complete':
            return bytes([4, OAD_DL_NOT_COMPLETE])
        o.state = 'enabled'
        p.img_type, p.img_num = o.meta['type'], o.meta['num']
        self.reboot(p, 1.0, o.meta['ver'])
        return bytes([4, OAD_SUCCESS])

    def oad_cmd_05(self, l, p, o, v):
        status = OAD_SUCCESS if o.state in ('identified', 'started') else OAD_NOT_STARTED
        p.oad = Oad()
        return bytes([5, status])

    def oad_cmd_06(self, l, p, o, v):
        if o.state == 'started':
            o.state = 'identified'
        return bytes([6, OAD_SUCCESS])

    def oad_cmd_07(self, l, p, o, v):
        return bytes([7]) + p.version

    def oad_cmd_08(self, l, p, o, v):
        return bytes([8, {'started': OAD_DL_NOT_COMPLETE, 'complete': OAD_DL_COMPLETE}.get(o.state, OAD_SUCCESS)])

    def oad_cmd_09(self, l, p, o, v):
        return bytes([9, 1])

    def oad_cmd_10(self, l, p, o, v):
        return bytes([0x10]) + u32(self.opt.device_type)

    def oad_cmd_11(self, l, p, o, v):
        return bytes([0x11, 1, p.img_type, p.img_num]) + u16(1)

    def oad_block(self, l, v):
        o = l.p.oad
        if o.state != 'started' or len(v) < 4:
            rsp = (OAD_NOT_STARTED, o.next)
        else:
            n, data = struct.unpack_from('<I', v)[0], v[4:]
            size = o.bs - 4
            if n != o.next:
                rsp = (OAD_SUCCESS, o.next)
            elif len(data) != min(size, o.meta['len'] - n * size):
                o.state, rsp = 'idle', (OAD_BUFFER_OFL, o.next)
            else:
                o.img += data
                o.next += 1
                status = self.oad_verify(o)
                o.state = 'complete' if status == OAD_DL_COMPLETE else 'started' if status == OAD_SUCCESS else 'idle'
                rsp = (status, o.next)
        self.notify(l, l.p.h['control'], pk('<BBI', 0x12, *rsp))

    def oad_verify(self, o):
        img, m = o.img, o.meta
        if m['kind'] == 'bim':
            if len(img) >= OAD_HDR_LEN and len(img) - (o.bs - 4) < OAD_HDR_LEN:
                if img[:8] != m['id'] or img[12] != m['bim'] or img[13] != m['meta'] or img[18] != m['type'] \
                        or struct.unpack_from('<I', img, 24)[0] != m['len'] or img[32:36] != m['ver']:
                    return OAD_INVALID_FILE
            if o.next < o.total:
                return OAD_SUCCESS
            crc = zlib.crc32(bytes(img[12:])) & 0xFFFFFFFF
            return OAD_DL_COMPLETE if crc == struct.unpack_from('<I', img, 8)[0] else OAD_CRC_ERR
        if len(img) >= 4 and struct.unpack_from('<I', img)[0] != MCUBOOT_MAGIC:
            return OAD_INVALID_FILE
        if o.next < o.total:
            return OAD_SUCCESS
        return OAD_DL_COMPLETE if self.mcuboot_hash_ok(bytes(img)) else OAD_CRC_ERR

    @staticmethod
    def mcuboot_hash_ok(img):
        try:
            hdr, prot, size = struct.unpack_from('<HHI', img, 8)
            off = hdr + size + prot
            magic, total = struct.unpack_from('<HH', img, off)
            if magic != 0x6907:
                return False
            i = off + 4
            while i + 4 <= off + total:
                t, n = struct.unpack_from('<HH', img, i)
                if t == 0x10:
                    return hashlib.sha256(img[:hdr + size + prot]).digest() == img[i + 4:i + 4 + n]
                i += 4 + n
            return True
        except struct.error:
            return False

    # main loop
    def open(self):
        while True:
            try:
                self.fd = os.open(self.opt.port, os.O_RDWR | os.O_NOCTTY)
                tty.setraw(self.fd, termios.TCSANOW)
                self.log('stand-in device on %s, address %s' % (self.opt.port, addr_str(self.addr)))
                return
            except OSError:
                time.sleep(0.2)

    def run(self):
        self.open()
        while True:
            now = time.time()
            while self.sched and self.sched[0][0] <= now:
                _, tid, fn, args = heapq.heappop(self.sched)
                if tid in self.cancelled:
                    self.cancelled.discard(tid)
                    continue
                self.out = []
                fn(*args)
                self.flush()
            timeout = max(0.0, self.sched[0][0] - time.time()) if self.sched else None
            if select.select([self.fd], [], [], timeout)[0]:
                try:
                    data = os.read(self.fd, 4096)
                except OSError:
                    data = b''
                if not data:
                    os.close(self.fd)
                    self.open()
                    continue
                self.feed(data)


def main():
    ap = argparse.ArgumentParser(description='Stand-in for the BLE network-processor device (not its firmware).')
    ap.add_argument('port', help='device side of the pty pair')
    ap.add_argument('--addr', default='12:34:56:78:9A:BC', help='own public BD address')
    ap.add_argument('--passkey', default='000000', help='passkey the peripherals display when pairing')
    ap.add_argument('--io-caps', default='display', choices=('display', 'keyboard', 'none'),
                    help='IO capabilities of the peripherals when pairing')
    ap.add_argument('--no-mitm', action='store_true', help='peripherals do not ask for MITM protection')
    ap.add_argument('--oad-auth', action='store_true', help='OAD and reset characteristics need an authenticated link')
    ap.add_argument('--bim-ver', type=int, default=3, help='BIM version the OAD target accepts')
    ap.add_argument('--meta-ver', type=int, default=1, help='metadata version the OAD target accepts')
    ap.add_argument('--slot-size', type=lambda s: int(s, 0), default=0x56000, help='largest image the OAD target takes')
    ap.add_argument('--device-type', type=lambda s: int(s, 0), default=0x0B, help='answer to GetDeviceType')
    ap.add_argument('--scan-ms', type=int, default=1500, help='longest discovery or scan, in ms')
    ap.add_argument('--reboot-ms', type=int, default=1000, help='time a peripheral takes to restart, in ms')
    ap.add_argument('--quiet', action='store_true', help='no log on stderr')
    opt = ap.parse_args()
    if len(opt.passkey) != 6 or not opt.passkey.isdigit():
        ap.error('passkey must be six digits')
    try:
        Device(opt).run()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
