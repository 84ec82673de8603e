#!/usr/bin/env python3
"""Stand-in for a TWAIN application and the camera program's TWAIN data source.

Opens a TWAIN session with the running camera program over its TWAIN channel (127.0.0.1, port
--port, the program's TwainPort setting), waits for the captured picture (Capture to TWAIN, F4,
in the program), writes it to OUTPUT and ends the session.
Usage: twain_client.py OUTPUT.jpg [--port 47200] [--timeout 60]
"""
import argparse, socket, sys

def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("output")
    parser.add_argument("--port", type=int, default=47200)
    parser.add_argument("--timeout", type=float, default=60)
    args = parser.parse_args()
    with socket.create_connection(("127.0.0.1", args.port), timeout=args.timeout) as channel:
        channel.sendall(b"START\n")
        stream = channel.makefile("rb")
        while True:
            line = stream.readline().decode().strip()
            if not line:
                sys.exit("the program ended the session without a picture")
            if line == "CLOSED":
                sys.exit("the program's window was closed")
            if line.startswith("IMAGE "):
                picture = stream.read(int(line.split()[1]))
                with open(args.output, "wb") as out:
                    out.write(picture)
                channel.sendall(b"END\n")
                print(f"received {len(picture)} bytes into {args.output}")
                return

if __name__ == "__main__":
    main()
