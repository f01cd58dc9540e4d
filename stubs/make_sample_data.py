#!/usr/bin/env python3
"""Sample data for the Driver on the engine stand-in (stand-in data, not the game's).

Makes, from the built Assembly-CSharp.dll:
  OUT/StreamingAssets/  DriverVersion.txt and XG/Driver/UDriverLoadView.assetbundle (what the package ships)
  OUT/server/           an update server tree: config.txt ("VERSION DIR" lines) and DIR/res/ holding
                        DriverVersion.txt ("path,md5,size,svn" lines) and every file it lists.
Bundles are zip archives (the stand-in's AssetBundle format); a ".prefab" entry lists one object a line,
its path from the root followed by its component types.

usage: make_sample_data.py ASSEMBLY_CSHARP_DLL OUT [VERSION_NAME] [DIR]
"""
import hashlib, io, os, sys, zipfile

def bundle(entries):
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w') as z:
        for name, data in entries:
            z.writestr(zipfile.ZipInfo(name, (2020, 1, 1, 0, 0, 0)), data)
    return buf.getvalue()

def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)

def version_list(files):
    return '\n'.join('%s,%s,%d,1' % (p, hashlib.md5(d).hexdigest(), len(d)) for p, d in files.items()).encode()

def main(dll, out, version_name='1.0', dir_name='v1'):
    with open(dll, 'rb') as f:
        code = f.read()
    view = 'UDriverLoadView RectTransform\nUDriverLoadView/ProgInfo RectTransform Text\n'
    load_view = bundle([('UDriverLoadView.prefab', view)])
    files = {  # the server's load view is newer than the shipped one, so the update replaces it
        'GameVersion.assetbundle': bundle([('GameVersion.txt', version_name + '.0')]),
        'XG/Driver/UDriverLoadView.assetbundle': bundle([('UDriverLoadView.prefab', view + 'UDriverLoadView/Tips RectTransform Text\n')]),
        'XG/Code/Assembly-CSharp.assetbundle': bundle([('Assembly-CSharp.bytes', code)]),
    }
    shipped = {'XG/Driver/UDriverLoadView.assetbundle': load_view}
    for p, d in shipped.items():
        write(os.path.join(out, 'StreamingAssets', p), d)
    write(os.path.join(out, 'StreamingAssets', 'DriverVersion.txt'), version_list(shipped))

    server = os.path.join(out, 'server')
    write(os.path.join(server, 'config.txt'), ('%s %s\nothers %s\n' % (version_name, dir_name, dir_name)).encode())
    for p, d in files.items():
        write(os.path.join(server, dir_name, 'res', p), d)
    write(os.path.join(server, dir_name, 'res', 'DriverVersion.txt'), version_list(files))

if __name__ == '__main__':
    if len(sys.argv) < 3:
        sys.exit(__doc__)
    main(*sys.argv[1:])
