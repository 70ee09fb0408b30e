# Writes the fixture's image files in their plainest working form (run: python3 make_images.py).
# N7018_FPGA_image.bin: a 4-byte bitstream; the FPGA reports its first 4 bytes as its version.
# N7018_{src|snk}_{usb|dp|tblt|DEMO}_all.bin: 1 KiB PD controller images (TypeCTestController
# hashes 1 KiB to 256 KiB images to recognise the one in flash), each a list of register records
# [register][length][bytes] ended by erased flash (0xFF): 0x28 port configuration [power role
# (1 = source), mode], 0x32 transmit source capabilities (5 V/3 A), 0x33 transmit sink
# capabilities (5 V/0.1 A).
import struct

def record(register, data):
    return bytes([register, len(data)]) + data

def fixed_pdo(volts, amps):
    return struct.pack('<I', round(volts / 0.05) << 10 | round(amps / 0.01))

open('N7018_FPGA_image.bin', 'wb').write(struct.pack('<I', 0x00010000))

for role, source in (('src', 1), ('snk', 0)):
    for mode, number in (('usb', 0), ('dp', 1), ('tblt', 2), ('DEMO', 3)):
        if mode == 'DEMO' and role == 'snk':
            continue
        source_caps = bytes([1, 0, 0]) + fixed_pdo(5, 3)
        sink_caps = bytes([1]) + fixed_pdo(5, 0.1) + bytes(24) + struct.pack('<I', 10 << 10 | 10)
        image = (record(0x28, bytes([source, number]))
                 + record(0x32, source_caps.ljust(31, b'\0'))
                 + record(0x33, sink_caps.ljust(57, b'\0')))
        open('N7018_%s_%s_all.bin' % (role, mode), 'wb').write(image.ljust(1024, b'\xff'))
