# Shared by the stand-ins in this folder (dsk2sav, file2sav, SavList, msxplayer): reads and
# writes .SAV files and the 720 KB MSX-DOS disk in them. Not part of VDMan.
#
# A .SAV file is a sequence of records: a 4-byte little-endian sector number, then that
# sector's 512 bytes. A sector with no record reads as zeros.
import struct
import sys

SECTOR = 512
SECTORS = 1440
FAT_SECTORS = (1, 4)        # first sector of each FAT copy, 3 sectors each
ROOT_SECTOR = 7             # root directory: sectors 7-13
ROOT_ENTRIES = 112
DATA_SECTOR = 14            # first sector of cluster 2
CLUSTER = 2 * SECTOR
CLUSTERS = (SECTORS - DATA_SECTOR) // 2 + 2   # clusters 2 .. CLUSTERS-1


def fail(message):
    print(message, file=sys.stderr)
    sys.exit(1)


def read_sav(path):
    sectors = {}
    with open(path, 'rb') as f:
        data = f.read()
    if len(data) % (4 + SECTOR):
        raise ValueError('%s: not a .SAV file' % path)
    for at in range(0, len(data), 4 + SECTOR):
        (number,) = struct.unpack_from('<I', data, at)
        sectors[number] = data[at + 4:at + 4 + SECTOR]
    return sectors


def write_sav(path, sectors):
    with open(path, 'wb') as f:
        for number in sorted(sectors):
            f.write(struct.pack('<I', number) + bytes(sectors[number]).ljust(SECTOR, b'\0'))


class Disk:
    def __init__(self, sectors):
        self.sectors = sectors
        self.fat = bytearray(self.read(FAT_SECTORS[0], 3))
        self.root = bytearray(self.read(ROOT_SECTOR, ROOT_ENTRIES * 32 // SECTOR))

    def read(self, first, count):
        return b''.join(self.sectors.get(n, bytes(SECTOR)) for n in range(first, first + count))

    def write(self, first, data):
        for i in range(0, len(data), SECTOR):
            self.sectors[first + i // SECTOR] = bytes(data[i:i + SECTOR]).ljust(SECTOR, b'\0')

    def get(self, n):
        v = self.fat[n * 3 // 2] | self.fat[n * 3 // 2 + 1] << 8
        return v >> 4 if n & 1 else v & 0xFFF

    def set(self, n, value):
        at = n * 3 // 2
        if n & 1:
            self.fat[at] = (self.fat[at] & 0x0F) | (value << 4 & 0xF0)
            self.fat[at + 1] = value >> 4 & 0xFF
        else:
            self.fat[at] = value & 0xFF
            self.fat[at + 1] = (self.fat[at + 1] & 0xF0) | (value >> 8 & 0x0F)

    def free_clusters(self):
        return [n for n in range(2, CLUSTERS) if self.get(n) == 0]

    def entries(self):
        """The raw 32 bytes of each file's entry in the root directory."""
        for i in range(ROOT_ENTRIES):
            entry = self.root[i * 32:(i + 1) * 32]
            if entry[0] == 0:
                return
            if entry[0] != 0xE5 and not entry[11] & 0x08:
                yield entry

    def save(self):
        for first in FAT_SECTORS:
            self.write(first, self.fat)
        self.write(ROOT_SECTOR, self.root)
