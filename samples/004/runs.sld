# A sequence in the text form of stubs/BrimerelFisher.Foundation.IO (Sequence.cs), one row a line. The rows'
# folder D:\runs is on the instrument PC: each raw file is found beside this file instead; s03 is nowhere.
row name=Caffeine std 1|vial=A1|type=Standard|comment=From the sequence|path=D:\runs|rawfile=run01
row name=Unknown 7|vial=B9|type=QC|comment=Second row|path=D:\runs|rawfile=run02
row name=Missing|vial=C1|type=Blank|comment=|path=D:\runs|rawfile=s03
