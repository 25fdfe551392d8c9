#!/usr/bin/env python3
"""Update folder stand-in (stubs/): lays out what the Updater reads from an update server.

Usage: python3 make_update.py APP RELEASE VERSION FOLDER [--md5 HASH]
FOLDER gets APP_Index_LINUX.txt, whose first line is "FILE MD5", and FILE, a zip named
APP_RELEASE_LINUX_VERSION.zip (its underscore-separated parts give the release at [1] and the
version at [3]) that holds the installer stand-in (Installer.cs, built with Mono's mcs) as
"APP.", the name the Updater starts on Linux. --md5 writes another hash into the index.
Serve FOLDER with any static HTTP server on 127.0.0.1, e.g.
python3 -m http.server 8000 --bind 127.0.0.1 --directory FOLDER
"""
import argparse
import hashlib
import os
import subprocess
import tempfile
import zipfile


def main():
    parser = argparse.ArgumentParser(description='Lays out an update folder for the Updater.')
    parser.add_argument('app')
    parser.add_argument('release')
    parser.add_argument('version')
    parser.add_argument('folder')
    parser.add_argument('--md5', help='hash written into the index instead of the real one')
    options = parser.parse_args()

    os.makedirs(options.folder, exist_ok=True)
    name = '%s_%s_LINUX_%s.zip' % (options.app, options.release, options.version)
    with tempfile.TemporaryDirectory() as work:
        installer = os.path.join(work, 'installer.exe')
        source = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'Installer.cs')
        subprocess.run(['mcs', '-nologo', '-out:' + installer, source], check=True)
        with zipfile.ZipFile(os.path.join(options.folder, name), 'w') as package:
            package.write(installer, options.app + '.')
    with open(os.path.join(options.folder, name), 'rb') as package:
        md5 = options.md5 or hashlib.md5(package.read()).hexdigest()
    with open(os.path.join(options.folder, options.app + '_Index_LINUX.txt'), 'w') as index:
        index.write('%s %s\n' % (name, md5))
    print(name, md5)


if __name__ == '__main__':
    main()
