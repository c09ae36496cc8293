#!/usr/bin/env python3
"""Stand-in for the laser distance meter on USB (a device, not rebuilt here).

Opens a pseudo-terminal, prints the port name that CommunicationBridge opens (m_ComPortName), and answers
each request frame [mode, command, length, data..., crc8] with a reply [status, length, payload..., crc8]
built by the protocol's rules from the data it holds: serial number, device info, protocol version, unit
settings, clock, payload size and a stored measurement list. Clearing removes measurements; firmware
blocks are collected and their total is printed when the closing block arrives.

    python3 stubs/meter/meter.py [--protocol 1.0.0.1.0.0] [--info TEXT] [--serial N] [--metric N]
"""
import argparse, os, struct, sys, time, tty

STATUS_OK, STATUS_CHECKSUM, STATUS_UNKNOWN_COMMAND, STATUS_INVALID_DATA = 0, 3, 4, 6
CONTAINER = 33


def crc8(data):
    crc = 0xAA
    for byte in data:
        for bit in range(7, -1, -1):
            differs = ((crc >> 7) & 1) != ((byte >> bit) & 1)
            crc = ((crc << 1) & 0xFF) ^ (0xA6 if differs else 0)
    return crc


def reply(status, payload=b""):
    frame = bytes([status, len(payload)]) + bytes(payload)
    return frame + bytes([crc8(frame)])


class Meter:
    def __init__(self, args):
        self.serial = args.serial
        self.info = args.info
        self.protocol = [int(x) for x in args.protocol.split(".")]
        self.angle_unit, self.metric_unit = 16, args.metric  # degree, metre
        self.rx_size = self.tx_size = 38  # room for one measurement in a list reply, as the meter has
        self.clock = 100000
        # (type, distance, angle, time on the device clock); list index = position + 1
        self.measurements = [(1, 1.25 * (i + 1), 0.0, self.clock - 60 * (10 - i)) for i in range(args.count)]
        self.last = self.measurements[-1] if self.measurements else None
        self.firmware = bytearray()

    def container(self, index, measurement):
        if measurement is None:
            return bytes(CONTAINER)
        kind, distance, angle, stamp = measurement
        body = bytearray(CONTAINER)
        body[0], body[2], body[3] = kind, 80, 22
        body[16:20] = struct.pack("<f", distance)
        body[20:24] = struct.pack("<f", angle)
        body[24:28] = struct.pack("<I", stamp)
        body[29] = index
        return bytes(body)

    def measurement_list(self, first, last):
        count = len(self.measurements)
        if first == last == 255:
            containers = [self.container(0, self.last)]
        else:
            containers = []
            for index in range(first, last + 1):
                measurement = self.last if index == 0 else (self.measurements[index - 1] if index <= count else None)
                containers.append(self.container(index, measurement))
        return bytes([0, count]) + b"".join(containers)

    def answer(self, command, data):
        if command == 0x00:
            return reply(STATUS_OK, bytes(4) + struct.pack("<HH", self.rx_size, self.tx_size))
        if command == 0x04:
            return reply(STATUS_OK, bytes(self.protocol))
        if command == 0x0F:
            return reply(STATUS_OK, struct.pack("<I", self.clock + int(time.monotonic() - START)))
        if command == 0x06:
            return reply(STATUS_OK, bytes(4) + struct.pack("<I", self.serial) + bytes(21))
        if command == 0x53:
            settings = bytearray(11)
            settings[5], settings[6] = self.angle_unit, self.metric_unit
            return reply(STATUS_OK, bytes(settings))
        if command == 0x3A:
            return reply(STATUS_OK, self.info.encode("ascii"))
        if command == 0x51 and len(data) == 2:
            return reply(STATUS_OK, self.measurement_list(data[0], data[1]))
        if command == 0x52 and len(data) == 2:
            first, last = max(data[0], 1), min(data[1], len(self.measurements))
            del self.measurements[first - 1:last]
            if not self.measurements:
                self.last = None
            return reply(STATUS_OK)
        if command == 0x3B and len(data) >= 2:
            block, kind = data[0] >> 4, data[0] & 0x0F
            if kind == 0:
                self.firmware = bytearray()
            self.firmware += data[2:2 + data[1]]
            if kind == 3:
                # The bridge closes the port once the last block is sent; the meter goes on to flash it.
                print("firmware %d bytes" % len(self.firmware), flush=True)
                return b""
            return reply(STATUS_OK, bytes([block << 4]))
        return reply(STATUS_UNKNOWN_COMMAND)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--protocol", default="1.0.0.1.0.0")
    parser.add_argument("--info", default="GLM100C BootHex 1.2.3 App 4.5.6")
    parser.add_argument("--serial", type=int, default=123456789)
    parser.add_argument("--metric", type=int, default=2)
    parser.add_argument("--count", type=int, default=10)
    meter = Meter(parser.parse_args())
    master, slave = os.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    buffer = b""
    while True:
        try:
            chunk = os.read(master, 1024)
        except OSError:
            time.sleep(0.05)
            continue
        buffer += chunk
        while len(buffer) >= 3 and len(buffer) >= 4 + buffer[2]:
            size = 4 + buffer[2]
            frame, buffer = buffer[:size], buffer[size:]
            if crc8(frame[:-1]) != frame[-1]:
                answer = reply(STATUS_CHECKSUM)
            else:
                answer = meter.answer(frame[1], frame[3:-1])
            os.write(master, answer)


START = time.monotonic()
if __name__ == "__main__":
    main()
