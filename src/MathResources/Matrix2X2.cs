/*
 * Holds a 2x2 integer matrix as a jagged array and offers indexing, matrix product,
 * row-vector-times-matrix product, element-wise equality and a two-line text form. The operators
 * read elements through the indexer, so a default struct, whose array is null and which IsNull
 * reports, must not reach them.
 */
using UnityEngine;

namespace MathResources {
    public struct Matrix2x2 {
        int[][] matrix;

        /// <summary>
        /// Stores the passed array itself, not a copy, after checking only the outer length and the
        /// first row's length; any other shape gives a zero matrix.
        /// </summary>
        public Matrix2x2(int[][] matrixValues) {
            if (matrixValues.Length == 2 && matrixValues[0].Length == 2) {
                matrix = matrixValues;
                return;
            }
            matrix = new int[2][] {
            new int[] {0,0},
            new int[] {0,0}
        };
        }
        public Matrix2x2(int item00, int item01, int item10, int item11) {
            matrix = new int[2][];
            for (int i = 0; i < matrix.Length; i++)
                matrix[i] = new int[2];
            matrix[0][0] = item00;
            matrix[0][1] = item01;
            matrix[1][0] = item10;
            matrix[1][1] = item11;
        }
        public bool IsNull() {
            if (matrix == null)
                return true;
            return false;
        }

        #region operators
        /// <summary>
        /// Treats the vector as a row: (1,2) times [[1,2],[3,4]] gives x = 1*1+2*3 = 7 and y =
        /// 1*2+2*4 = 10.
        /// </summary>
        public static Vector2 operator *(Vector2 vector2, Matrix2x2 matrix2x2) { // right hand multiply
            return new Vector2(0, 0) {
                x = vector2.x * matrix2x2.matrix[0][0] + vector2.y * matrix2x2.matrix[1][0],
                y = vector2.x * matrix2x2.matrix[0][1] + vector2.y * matrix2x2.matrix[1][1]
            };
        }
        public int this[int i, int j] {
            get { return matrix[i][j]; }
        }
        /// <summary>
        /// Row-by-column product, so [[1,2],[3,4]] * [[0,1],[1,0]] gives [[2,1],[4,3]].
        /// </summary>
        public static Matrix2x2 operator *(Matrix2x2 m1, Matrix2x2 m2) {
            Matrix2x2 matrix = new Matrix2x2(m1[0, 0] * m2[0, 0] + m1[0, 1] * m2[1, 0],
                                             m1[0, 0] * m2[0, 1] + m1[0, 1] * m2[1, 1],
                                             m1[1, 0] * m2[0, 0] + m1[1, 1] * m2[1, 0],
                                             m1[1, 0] * m2[0, 1] + m1[1, 1] * m2[1, 1]);
            return matrix;
        }
        /// <summary>
        /// Compares the four elements by value, not the array references.
        /// </summary>
        public static bool operator ==(Matrix2x2 m1, Matrix2x2 m2) {
            if (m1[0, 0] == m2[0, 0] &&
                m1[0, 1] == m2[0, 1] &&
                m1[1, 0] == m2[1, 0] &&
                m1[1, 1] == m2[1, 1])
                return true;

            return false;
        }
        public static bool operator !=(Matrix2x2 m1, Matrix2x2 m2) {
            return !(m1 == m2);
        }
        /// <summary>
        /// Separates elements with a space and rows with a newline, e.g. "1 2\n3 4".
        /// </summary>
        public override string ToString() {
            string row0 = matrix[0][0] + " " + matrix[0][1];
            string row1 = matrix[1][0] + " " + matrix[1][1];
            string matrix2x2 = row0 + "\n" + row1;
            return matrix2x2;
        }
        #endregion
    }
}
