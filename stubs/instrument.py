#!/usr/bin/python3
"""Instrument stand-in (stubs/): plays the profiling instrument on a pseudo-terminal.

A plain stand-in for the device, not its firmware: it answers what the Terminal's code sends
(DeviceHelper's prompts and commands, frmMain's status-bar parsing), as shared/instrument.md
says. Its XModem side is Debian's python3-xmodem.

Usage: /usr/bin/python3 instrument.py PATH [--serial S] [--config C] [--password P]
                                        [--received DIR]
PATH becomes a link to the pseudo-terminal; DIR receives what the program sends (image.bin for
a LOAD block upload, records.txt for S-records, parameters.bin for a parameter pack).
"""
import argparse
import datetime
import io
import os
import select
import sys
import time
import tty

from xmodem import XMODEM

CAN = b'\x18'
PICO = 'C:\\>'


class Cancelled(Exception):
    """The program sent two CAN bytes during an XModem transfer."""


class Instrument:
    def __init__(self, options):
        self.options = options
        self.master, self.slave = os.openpty()
        # Raw mode, so that the line neither echoes nor edits before the program opens it.
        tty.setraw(self.slave)
        if os.path.lexists(options.path):
            os.remove(options.path)
        os.symlink(os.ttyname(self.slave), options.path)
        self.clock_offset = datetime.timedelta()
        self.state = 'menu'
        self.line = ''
        self.password_target = None
        self.ctrl_c = 0
        self.parameters = bytes((i * 7 + 3) % 251 for i in range(512))
        self.load = None
        self.records = []
        self.last_can = False

    # Output -----------------------------------------------------------------------------
    def write(self, text):
        data = text.encode('latin-1') if isinstance(text, str) else text
        os.write(self.master, data)

    def now(self):
        return datetime.datetime.now() + self.clock_offset

    def menu(self):
        now = self.now()
        date = '%s %d %s' % (now.strftime('%a %b'), now.day, now.strftime('%H:%M:%S %Y'))
        return '\r\n'.join([
            '', 'RentaTor Research Laboratories', 'Profiler Model 3', 'S/N: ' + self.options.serial,
            '', 'Main Menu', '_' * 30, date.ljust(32), '_' * 11,
            'Configuration: %s Firmware: %s' % (self.options.config, self.options.firmware),
            ' <1> Set time   <4> Sleep   <!> GUI   <q> PicoDOS',
            'Selection  [ ] ? '])

    # XModem -----------------------------------------------------------------------------
    def getc(self, size, timeout=1):
        data = b''
        deadline = time.time() + timeout
        while len(data) < size:
            ready, _, _ = select.select([self.master], [], [], max(0, deadline - time.time()))
            if not ready:
                return None
            chunk = os.read(self.master, size - len(data))
            # Two CAN bytes in a row end the transfer, as the program's CancelFileTransfer sends.
            if size == 1 and chunk == CAN and self.last_can:
                raise Cancelled()
            self.last_can = size == 1 and chunk == CAN
            data += chunk
        return data

    def putc(self, data, timeout=1):
        os.write(self.master, data)
        return len(data)

    def modem(self):
        self.last_can = False
        return XMODEM(self.getc, self.putc, mode='xmodem1k')

    def xmodem_send(self, data):
        try:
            self.modem().send(io.BytesIO(data), retry=16, timeout=5, quiet=True)
        except Cancelled:
            pass

    def xmodem_receive(self):
        stream = io.BytesIO()
        try:
            if self.modem().recv(stream, crc_mode=1, retry=16, timeout=2, quiet=1) is not None:
                self.parameters = stream.getvalue().rstrip(b'\x1a')
                self.save('parameters.bin', self.parameters)
        except Cancelled:
            pass

    def save(self, name, data):
        if self.options.received:
            os.makedirs(self.options.received, exist_ok=True)
            with open(os.path.join(self.options.received, name), 'wb') as f:
                f.write(data)

    # Input ------------------------------------------------------------------------------
    def byte(self, c):
        if self.state == 'asleep':
            # Asleep every byte is answered with "?"; the second Ctrl-C wakes it.
            if c == 3:
                self.ctrl_c += 1
            if self.ctrl_c >= 2:
                self.ctrl_c = 0
                self.state = 'menu'
                self.write('^C\r\n')
            else:
                self.write('?')
        elif self.state == 'load':
            self.load_byte(c)
        elif self.state == 'records':
            self.record_byte(c)
        elif c == 3:
            self.line = ''
            if self.state in ('timeprompt', 'datetime', 'password'):
                self.state = 'menu'
            self.write('^C\r\n')
        elif c == 13:
            line, self.line = self.line, ''
            if self.state == 'pico' and line.startswith('LOAD '):
                self.start_load(line)
            else:
                answer = self.command(line.strip())
                if answer is not None:
                    self.write('\r\n' + answer)
        elif c == 8:
            if self.line:
                self.line = self.line[:-1]
                self.write('\b')
        elif c >= 32:
            self.line += chr(c)
            self.write('*' if self.state == 'password' else chr(c))

    def command(self, line):
        state = self.state
        if state == 'menu':
            if line in ('q', '!'):
                self.state, self.password_target = 'password', line
                return 'Password: '
            if line == '4':
                self.state = 'asleep'
                return 'Suspended ... '
            if line == '1':
                self.state = 'timeprompt'
                return 'Change [N] ? '
            return self.menu()
        if state == 'password':
            if self.password_target == 'q' and line == self.options.password:
                self.state = 'pico'
                return PICO
            if self.password_target == '!' and line == '@#$':
                self.state = 'gui'
                return '>'
            self.state = 'menu'
            return 'Incorrect password\r\n' + self.menu()
        if state == 'timeprompt':
            if line.lower() == 'y':
                self.state = 'datetime'
                return 'Enter date and time (MM/dd/yyyy HH:mm:ss): '
            self.state = 'menu'
            return self.menu()
        if state == 'datetime':
            try:
                wanted = datetime.datetime.strptime(line, '%m/%d/%Y %H:%M:%S')
                self.clock_offset = wanted - datetime.datetime.now()
            except ValueError:
                pass
            self.state = 'menu'
            return self.menu()
        if state == 'gui':
            return self.gui(line)
        if state == 'pbm':
            if line == 'pico':
                self.state = 'pico'
                return PICO
            return 'PBM>'
        return self.pico(line)

    def gui(self, line):
        words = line.split()
        name = words[0] if words else ''
        sends = {'tx_parameters': None, 'predeploy': 1100, 'tx_offload': 5000,
                 'tx_offload_eep': 700, 'tx_offload_sensor_file': 2500}
        if name == '':
            return '>'
        if name == 'exit':
            self.state = 'menu'
            return self.menu()
        if name == 'baud' and len(words) == 2:
            return '>'
        if name == 'info':
            return 'Config - %s;Serial - %s;Firmware - %s;Clock - %s;\r\n>' % (
                self.options.config, self.options.serial, self.options.firmware,
                self.now().strftime('%m/%d/%Y %H:%M:%S'))
        if name == 'settime' and len(words) == 2:
            wanted = datetime.datetime(1970, 1, 1) + datetime.timedelta(seconds=int(words[1]))
            self.clock_offset = wanted - datetime.datetime.now()
            return '*~* %s\r\n>' % words[1]
        if name == 'deploy':
            return '*~* 1\r\n>'
        if name in sends:
            size = sends[name]
            data = self.parameters if size is None else bytes((i * 31 + 7) % 256 for i in range(size))
            self.write('\r\n' + ('*~* %d\r\n' % len(data) if name == 'tx_offload_sensor_file' else ''))
            self.xmodem_send(data)
            return None
        if name == 'rx_parameters':
            self.write('\r\n')
            self.xmodem_receive()
            return None
        return 'Invalid Command\r\n>'

    def pico(self, line):
        if line in ('', 'boot pico'):
            return PICO
        if line == 'pbm':
            self.state = 'pbm'
            return 'PBM>'
        if line in ('app', 'boot app'):
            self.state = 'timeprompt'
            return 'Change [N] ? '
        if line == 'LO ;B3':
            self.records = []
            self.state = 'records'
            return 'Waiting for S Records ...\r\n'
        if line == 'GS D:PROFILER':
            return 'Formatting D: ... done\r\nSaving PROFILER ... done\r\n' + PICO
        if line in ('G', 'D:PROFILER'):
            self.state = 'menu'
            return 'Starting ...\r\n' + self.menu()
        return 'Unknown command\r\n' + PICO

    # LOAD block upload: "LOAD BAUD ADDRESS SIZE", then '+', then blocks of a 2-byte big-endian
    # length, the data and two zero bytes, each answered with '='.
    def start_load(self, line):
        size = int(line.split()[3], 16)
        self.load = {'size': size, 'image': bytearray(), 'buffer': bytearray(), 'synced': False}
        self.state = 'load'
        self.write('\r+')

    def load_byte(self, c):
        load = self.load
        if len(load['image']) >= load['size']:
            if c == 0:
                self.write('\r\n' + PICO)
                return
            self.state = 'pico'
            self.byte(c)
            return
        if not load['synced']:
            if c == 0x2B:
                load['synced'] = True
                self.write('=')
            return
        buffer = load['buffer']
        buffer.append(c)
        if len(buffer) >= 2:
            length = (buffer[0] << 8) | buffer[1]
            if len(buffer) == length + 4:
                load['image'] += buffer[2:2 + length]
                load['buffer'] = bytearray()
                if len(load['image']) >= load['size']:
                    self.save('image.bin', bytes(load['image']))
                self.write('=')

    # S-record upload after "LO ;B3": lines end in CR until an S7, S8 or S9 record; a 0x59
    # byte then gets the summary.
    def record_byte(self, c):
        ended = self.records and self.records[-1][:2] in ('S7', 'S8', 'S9')
        if ended:
            if c == 0x59:
                self.save('records.txt', '\n'.join(self.records).encode('latin-1') + b'\n')
                self.state = 'pico'
                self.write('\r\n%d records received\r\n%s' % (len(self.records), PICO))
        elif c == 13:
            if self.line:
                self.records.append(self.line)
            self.line = ''
        elif c >= 32:
            self.line += chr(c)

    def run(self):
        while True:
            for c in os.read(self.master, 4096):
                self.byte(c)


def main():
    parser = argparse.ArgumentParser(description='Instrument stand-in on a pseudo-terminal.')
    parser.add_argument('path', help='link to create for the pseudo-terminal, e.g. /tmp/ttyRT0')
    parser.add_argument('--serial', default='1234')
    parser.add_argument('--config', default='MMP-ITP')
    parser.add_argument('--firmware', default='1.0')
    parser.add_argument('--password', default='admin')
    parser.add_argument('--received', default=None, help='folder for what the program sends')
    instrument = Instrument(parser.parse_args())
    print('instrument on', instrument.options.path, flush=True)
    try:
        instrument.run()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    sys.exit(main())
