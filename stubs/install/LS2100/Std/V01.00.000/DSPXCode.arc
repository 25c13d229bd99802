LS2100 DSP firmware V01.00.000 DSPX-20240115 (stand-in data).
