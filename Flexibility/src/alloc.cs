/*
 * Static helpers that split a flat list into a Grasshopper DataTree with branches numbered {0},
 * {1} and so on. Each branch is a contiguous GetRange, so items keep their order and none lands in
 * two branches. PatitionList follows a repeating pattern of sizes, AllocB fixes the branch count,
 * and AllocN fixes the branch size.
 */
using Grasshopper;
using Grasshopper.Kernel.Data;
using System;
using System.Collections.Generic;


    namespace Flexibility
    {
        public static class alloc
        {

            /// <summary>
            /// Cycles through Partition until the next size would overshoot the list, then adds the
            /// leftover as one last branch. With 10 items and {4}: 4 and 8 fit, 12 overshoots, so
            /// num = 8 − 10 = −2 adds a branch of 2. The sizes 4, 4, 2 are also returned through
            /// Part.
            /// </summary>
            public static DataTree<object> PatitionList(List<object> list, List<int> Partition, out List<int> Part)
            {
                List<int> Partitions = new List<int>();
                int product = 0;
                int product2 = 0;

                for (int i = 0; i < list.Count; i++)
                {
                    // product2 is set once a size overshoots, which ends the outer loop.
                    if (product2 > list.Count) { break; }

                    foreach (int item in Partition)
                    {
                        product += item;
                        if (product > list.Count)
                        {
                            product2 = product;
                            product -= item;
                            break;
                        }
                        else
                        {
                            Partitions.Add(item);


                        }


                    }
                }

                int num = product - list.Count;
                if (num < 0) { Partitions.Add(Math.Abs(num)); }
                Part = Partitions;



                DataTree<object> b = new DataTree<object>();
                int ind = 0;
                int ind2 = 0;

                foreach (int partition in Partitions)
                {
                    b.AddRange(list.GetRange(ind, partition), new Grasshopper.Kernel.Data.GH_Path(ind2));
                    ind = ind + partition;
                    ind2++;

                }



                return b;
            }

            /// <summary>
            /// Splits the data into N branches of near-equal size.
            /// </summary>
            public static DataTree<object> AllocB(List<object> Data, int N)
            {
                DataTree<object> result = new DataTree<object>();

                int index = 0;

                int totalSize = Data.Count;
                int remainder = totalSize % N;
                int chunkSize = totalSize / N;

                // The first remainder branches each get one extra item: 10 items with N 3 gives
                // chunk 3 and remainder 1, so the ranges are 0–4, 4–7 and 7–10, with sizes 4, 3,
                // 3.
                for (int i = 0; i < N; i++)
                {
                    int start = i * chunkSize + Math.Min(i, remainder);
                    int end = (i + 1) * chunkSize + Math.Min(i + 1, remainder);

                    result.AddRange(Data.GetRange(start, end - start), new GH_Path(index));
                    index++;

                }
               

                return result;
            }


            /// <summary>
            /// Splits the data into branches of N items each.
            /// </summary>
            public static DataTree<object> AllocN(List<object> Data, int N)
            {
                DataTree<object> result = new DataTree<object>();

                int p = Data.Count;
                int Index = 0;
                for (int i = 0; i < p; i += N)
                {
                    int end = i + N;
                    // The last branch takes whatever is left: 10 items with N 4 gives 4, 4, 2.
                    result.AddRange(Data.GetRange(i, end > p ? p - i : end - i), new GH_Path(Index));
                    Index++;


                }
                return result;
            }


        }



    }
